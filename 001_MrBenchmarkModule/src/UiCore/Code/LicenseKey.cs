/*
 * Builds, parses and checks dash-separated license keys. The product and type code clusters are
 * followed by clusters holding a masked id and a checksum, both written in a private alphabet.
 * Init normalizes the text, records both codes, and checks that the cluster lengths and characters
 * fit the layout for that type code. The generating constructor masks the id, encodes it as seven
 * digits, appends a SHA-512-based checksum, and then re-parses the result, throwing if any part
 * fails to round-trip.
 */
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;

namespace UiCore.Code
{
	class LicenseKey
	{
		const int m_idLength = 7;
		const int m_productCodeLength = 4;
		const int m_typeCodeLength = 3;
		const int m_plaintTextParts = 2;
		const int m_productCodePart = 0;
		const int m_typeCodePart = 1;

		const string m_alphabet = "4JKLH79Y5QNSRTWVP3DFUMA2E6ZCX";
		const int m_charsToLong = 13;

		string m_input;
		string[] m_parts; // all readable characters divided into clusters

		string m_productCode = "UNKNOWN";
		string m_typeCode = "UNKNOWN";
		bool m_validFormat;

		/// <summary>
		/// Cluster lengths per type code, where the first two entries are the product and type
		/// code. The remaining clusters hold 30, 25 or 20 characters, so after the 7 id digits
		/// there are 23, 18 or 13 checksum characters.
		/// </summary>
		Dictionary<string, int[]> m_typeCodeData = new Dictionary<string, int[]>
		{
			{ "DEV", new int[]{ 4, 3, 5, 5, 5, 5, 5, 5 } },
			{ "PRO", new int[]{ 4, 3, 5, 5, 5, 5, 5 } },
			{ "ADV", new int[]{ 4, 3, 4, 4, 4, 4, 4 } },
		};

		public LicenseKey(string productCode, string typeCode, long id)
		{
			StringBuilder input = new StringBuilder();

			// add typecode and id
			input.Append(productCode);
			input.Append(typeCode);
			input.Append(LongToString(Mask(id), m_idLength));

			// add checksum
			input.Append(ComputeChecksum(input.ToString()));

			// create clusters
			StringBuilder keyBuilder = new StringBuilder();
			int beginningIndex = 0;
			// The joined input has 4+3+7+26 = 40 characters, but the clusters take only what the
			// layout sums to (37 for DEV), which cuts the checksum short. An unknown typeCode
			// throws KeyNotFoundException. A productCode that is not 4 characters shifts the
			// clusters and fails the checks below.
			for (int i = 0; i < m_typeCodeData[typeCode].Length; i++)
			{
				if (i != 0)
				{
					keyBuilder.Append('-');
				}
				int length = m_typeCodeData[typeCode][i];
				keyBuilder.Append(input.ToString(beginningIndex, length));
				beginningIndex += length;
			}
			string tempKey = keyBuilder.ToString();
			// check that constructor works
			Init(tempKey);
			if (!IsFormatValid())
			{
				throw new ArgumentException("Parameter format is wrong");
			}
			if (GetProductCode() != productCode)
			{
				throw new InvalidOperationException("Internal productCode consistency check failed.");
			}
			if (GetTypeCode() != typeCode)
			{
				throw new InvalidOperationException("Internal typeCode consistency check failed.");
			}
			if (GetId() != id)
			{
				throw new InvalidOperationException("Internal id consistency check failed.");
			}
			if (!IsValid())
			{
				throw new InvalidOperationException("Internal checksum consistency check failed.");
			}
		}

		public LicenseKey(string input)
		{
			Init(input);
		}

		void Init(string input)
		{
			// Removing all whitespace and upper-casing makes spacing, line breaks and letter case
			// in typed keys irrelevant.
			m_input = Regex.Replace(input, @"\s", "").ToUpper();
			m_parts = m_input.Split('-');
			// Early returns leave m_validFormat false and m_productCode as "UNKNOWN". m_typeCode
			// is already set to cluster 1 even when that cluster is not a known type.
			if (m_parts.Length <= 1)
			{
				return;
			}
			m_typeCode = m_parts[1];
			if (!m_typeCodeData.ContainsKey(m_typeCode))
			{
				return;
			}
			int[] partLengths = m_typeCodeData[m_typeCode];
			if (partLengths.Length != m_parts.Length)
			{
				return;
			}
			for (int i = 0; i < m_parts.Length; i++)
			{
				if (m_parts[i].Length != partLengths[i])
				{
					m_validFormat = false;
					return;
				}
			}
			m_productCode = m_parts[0];
			// Only the clusters after the type code are checked against the alphabet.
			string keyWithoutDashes = string.Join("", m_parts, 2, m_parts.Length - 2);
			for (int i = 0; i < keyWithoutDashes.Length; i++)
			{
				if (!(m_alphabet.IndexOf(keyWithoutDashes[i]) > -1))
				{
					m_validFormat = false;
					return;
				}
			}
			m_validFormat = true;
		}

		string ComputeChecksum(string data)
		{
			ASCIIEncoding encoding = new ASCIIEncoding();
			List<byte> bytes = new List<byte>();
			bytes.Capacity = 256;

			// add string from characters 5 .. 13 to make something like a hmac (salt it)
			bytes.AddRange(encoding.GetBytes(m_alphabet.Substring(5, 9)));
			// add '@'
			bytes.Add((byte)'@');
			// add subsequences
			bytes.AddRange(encoding.GetBytes(m_alphabet.Substring(11, 7)));
			bytes.Add((byte)'6');
			bytes.Add((byte)'&');
			// add data part
			bytes.AddRange(encoding.GetBytes(data));

			// SHA512 hash
			SHA512Managed sha512 = new SHA512Managed();
			// Only the first 16 of the 64 hash bytes are used, as two 13-digit groups, giving a
			// 26-character checksum.
			byte[] sha512Hash = sha512.ComputeHash(bytes.ToArray());
			string stringHash = LongToString(BytesToLong(sha512Hash, 0), m_charsToLong) +
								LongToString(BytesToLong(sha512Hash, 8), m_charsToLong);
			return stringHash;
		}

		public bool IsValid()
		{
			string correctChecksum = ComputeChecksum(GetDataPart());
			string actualChecksum = GetChecksumPart();
			// Compares only as many characters as the key carries, to match the truncation done by
			// the layout. For example, a DEV key checks 23 of 26.
			return correctChecksum.Substring(0, actualChecksum.Length) == actualChecksum;
		}

		public int[] GetLegacyIndices()
		{
			//remove product code and type code with their dashes
			string key = m_input.Substring(m_productCodeLength + 1 + m_typeCodeLength + 1);
			int[] indices = new int[key.Length];
			for (int i = 0; i < key.Length; i++)
			{
				int index = m_alphabet.IndexOf(key[i]);
				indices[i] = index != -1 ? index : -1;
			}
			return indices;
		}

		public int GetAlphabetSize()
		{
			return m_alphabet.Length;
		}

		public string GetBase64Hash()
		{
			UnicodeEncoding encoding = new UnicodeEncoding();
			byte[] inputBytes = encoding.GetBytes(m_input);
			SHA1 sha1 = new SHA1Managed();
			byte[] sha1Hash = sha1.ComputeHash(inputBytes);

			return Convert.ToBase64String(sha1Hash);
		}

		public static byte[] HashStringToBytes(string secret)
		{
			SHA512 sha512 = SHA512.Create();
			System.Text.Encoding encoding = System.Text.Encoding.ASCII;
			byte[] stringToHash = encoding.GetBytes(secret.ToCharArray());
			sha512.TransformFinalBlock(stringToHash, 0, stringToHash.Length);
			return sha512.Hash;
		}

		public string GetSHA512Base64Hash()
		{
			// canonicalize
			string text = m_input.Trim().ToUpper();

			// hash and encode
			byte[] sha512Hash = HashStringToBytes(text);
			string encodedHash = Convert.ToBase64String(sha512Hash);

			// remove whitespaces
			encodedHash = whiteSpacePattern.Replace(encodedHash, "");
			return encodedHash;
		}

		public string GetTypeCode()
		{
			return m_typeCode;
		}

		public string GetProductCode()
		{
			return m_productCode;
		}

		public bool IsFormatValid()
		{
			return m_validFormat;
		}

		long BytesToLong(byte[] input, int start)
		{
			long output = 0;
			// Multiplies by 256 after every byte, including the last, so overflow removes the
			// first byte and the result depends on bytes start+1 to start+7. Math.Abs keeps the
			// value non-negative for LongToString.
			for (int i = 0; i < 8; i++)
			{
				output += input[start + i];
				output *= 256;
			}
			return Math.Abs(output);
		}

		private static string LongToString(long input, int size)
		{
			StringBuilder output = new StringBuilder();
			if (input < 0)
			{
				throw new ArgumentException("Parameter cannot be negative", "input");
			}
			// The alphabet's base raised to the 13th power exceeds long.MaxValue, so 13 digits fit
			// any non-negative long. For the 7-digit id, this check limits the masked value.
			if (input > Math.Pow(m_alphabet.Length, size))
			{
				throw new ArgumentException("Parameter too large", "input");
			}
			// Digits are written least significant first. With base b, the value b+2 and size 2
			// give m_alphabet[2] and then m_alphabet[1]. StringToLong reads them in the reverse
			// order.
			for (int i = 0; i < size; i++)
			{
				int index = (int)(input % m_alphabet.Length);
				output.Append(m_alphabet[index]);
				input = input / m_alphabet.Length;
			}
			return output.ToString();
		}

		private static long StringToLong(string input)
		{
			long output = 0;
			if (input.Length > 12)
			{
				throw new ArgumentException("Parameter is too long for conversion", "input");
			}
			for (int i = 0; i < input.Length; i++)
			{
				int index = m_alphabet.IndexOf(input[input.Length - i - 1]);
				output *= m_alphabet.Length;
				output += index;
			}
			return output;
		}

		string GetChecksumPartCombined()
		{
			StringBuilder t = new StringBuilder();
			for (int i = 2; i < m_parts.Length; i++)
			{
				t.Append(m_parts[i]);
			}
			return t.ToString();
		}

		string GetNonPlainTextPart()
		{
			return string.Join("", m_parts, 2, m_parts.Length - 2);
		}

		string GetIdPart()
		{
			return GetNonPlainTextPart().Substring(0, m_idLength);
		}

		string GetDataPart()
		{
			string temp = string.Join("", m_parts);
			// With the dashes dropped, the first 4+3+7 = 14 characters are the product code, type
			// code and id digits.
			return temp.Substring(0, m_productCodeLength + m_typeCodeLength + m_idLength);
		}

		string GetChecksumPart()
		{
			return GetNonPlainTextPart().Substring(m_idLength);
		}

		public long Mask(long input)
		{
			// XORs the low byte into bytes 1 to 3 and leaves byte 0 unchanged, so applying Mask
			// twice restores the input. Example: 0x01 becomes 0x01010101, and masking again gives
			// 0x01. This is how GetId undoes the mask the constructor applied.
			long a = input & 255;
			input ^= (a << 8);
			input ^= (a << 16);
			input ^= (a << 24);
			return input;
		}

		public long GetId()
		{
			return Mask(StringToLong(GetIdPart()));
		}

		public override string ToString()
		{
			return m_input;
		}

		//for removing whitespace from a string
		private static readonly Regex whiteSpacePattern = new Regex(@"\s+");
	}
}

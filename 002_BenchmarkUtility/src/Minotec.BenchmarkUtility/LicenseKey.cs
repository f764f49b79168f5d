using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Minotec.BenchmarkUtility
{
    /// <summary>
    /// A license key.
    /// 
    /// This license implementation uses unique license keys to encode the 
    /// license information. The license information itself can be divided 
    /// into two parts: product information, and user identification. The
    /// product information of a license key includes the names of the
    /// associated product versions, the type are the version (e.g. trial,
    /// standard version, upgrade version, advanced or professional version)
    /// and possibly more license restrictions and preferences. The user identification
    /// is then used to uniquely associate the license key with a particular
    /// user's machines for example.
    /// </summary>
    public sealed class LicenseKey
    {
        private readonly long id;
        private readonly String productCode;
        private readonly String typeCode;
        private readonly String providedChecksum;
        private readonly String checksumSecret;

        /// <summary>
        /// Whitespace is stripped and letters are upper-cased before matching, so spaced or
        /// lower-case input is accepted. Throws ArgumentException when the shape does not match.
        /// </summary>
        public static LicenseKey ValueOf(String input, String checksumSecret)
        {
        	input = whiteSpacePattern.Replace(input, "");
            input = input.ToUpper();
            Match m = licenseKeyPattern.Match(input);
            if (!m.Success)
                throw new System.ArgumentException("Input does not look like license key: " + input);
            // The four 5-character data groups form 20 characters. The first 14 encode the id and
            // the last 6 are the checksum as typed, unverified until GetIsValid.
            String encodedId = m.Groups[3].Value +
                               m.Groups[4].Value +
                               m.Groups[5].Value +
                               m.Groups[6].Value;
            String idStr = encodedId.Substring(0, idCharacterCount);
            String checksum = encodedId.Substring(idCharacterCount, checksumCharacterCount);
            String productCode = m.Groups[1].Value;
            String typeCode = m.Groups[2].Value;
            Base29EncodedData decodedData = Base29EncodedData.valueOfEncoded(idStr, idByteCount);
            long id = bytesToLong(decodedData.Data);
            return new LicenseKey(id, productCode, typeCode, checksumSecret, checksum);
        }

        /// <summary>
        /// Instances ofthe LicenseKey are immutable.
        /// </summary>
        /// <param name="id">Unique identifier of the license key.
        ///            This may contain all kinds of legacy data depending on how
        ///            the various Keyman libraries and clients are built. </param>
        /// <param name="productCode">The code of product version of the license key</param>
        /// <param name="typeCode">Specifies additional product features (e.g. trial)</param>
        /// <param name="checksumSecret">The shared secret using which the keyman hash code was generated</param>
        /// <param name="encodedChecksum">Optional. The built in encoded checksum. Must be null/empty when generating new license keys.</param>
        private LicenseKey(long id, String productCode, String typeCode, String checksumSecret, String encodedChecksum)
        {
            // An empty secret throws ArgumentException.
            if (checksumSecret.Length == 0)
                throw new System.ArgumentException();
            this.id = id;
            this.productCode = productCode;
            this.typeCode = typeCode;
            this.providedChecksum = encodedChecksum;
            this.checksumSecret = checksumSecret;
        }

        public String GetKeyString()
        {
            string checksum;
            // ValueOf always passes a 6-character checksum, so this returns the checksum as typed,
            // which need not match the computed one.
            if (providedChecksum.Length == 0)
            {
                checksum = computeChecksum();
            }
            else
            {
                checksum = providedChecksum;
            }
            return getPartWithoutChecksum() + getChecksumPart(checksum);
        }
        
        /// <summary>
        /// Always recomputes the checksum from the secret, so this differs from GetKeyString when
        /// the typed checksum is wrong.
        /// </summary>
        public String GetValidKeyString()
        {
            string checksum = computeChecksum();
            return getPartWithoutChecksum() + getChecksumPart(checksum);
        }

        public String TypeCode
        {
            get { return typeCode; }
        }

        public String ProductCode
        {
            get { return productCode; }
        }

        public long Id
        {
            get { return id; }
        }

        /// <summary>
        /// A key with no provided checksum counts as valid. Otherwise the typed checksum must equal
        /// the recomputed one exactly.
        /// </summary>
        public bool GetIsValid()
        {
            if (providedChecksum.Length == 0)
                return true;
            return computeChecksum().Equals(providedChecksum);
        }

        /// <summary>
        /// Needs at least 6 characters; shorter input makes Substring throw.
        /// </summary>
        private String getChecksumPart(String checksum)
        {
            return checksum.Substring(0, 1) + "-" + checksum.Substring(1, 5);
        }

        private String getPartWithoutChecksum()
        {
            Base29EncodedData encodedId = Base29EncodedData.valueOf(longToBytes((long)Id));
            String encoded = encodedId.Encoded;
            // The 14 id characters are grouped 5, 5 and 4. The first checksum character completes
            // the 4-character group, so every data group has 5.
            String idPart = ProductCode + "-" + TypeCode + "-" + encoded.Substring(0, 5) + "-" + encoded.Substring(5, 5) + "-" + encoded.Substring(10, 4);
            return idPart;
        }

        private String computeChecksum()
        {
            String d = checksumSecret + "-" + getPartWithoutChecksum();
            byte[] hash = HashStringToBytes(d, checksumBytes);
            // 4 bytes give 32 bits; 29 % 8 = 5, so hash[0] keeps its low 5 bits (mask 255 >> 3 =
            // 31), leaving 29 significant bits.
            int odd = checksumBits % 8;
            if (odd != 0)
                hash[0] &= (byte)(255 >> (8 - checksumBits % 8));
            Base29EncodedData encoded = Base29EncodedData.valueOf(hash);
            String e = encoded.Encoded;
            // The first encoded character is dropped. Changing checksumBits or checksumBytes
            // changes the length that checksumCharacterCount and getChecksumPart assume.
            if (odd != 0)
                e = e.Substring(1);
            return e;
        }

        /// <summary>
        /// These sizes are tied: 14 id characters plus 6 checksum characters fill the four
        /// 5-character data groups of the key pattern.
        /// </summary>
        public static readonly int idByteCount = 8;
        public static readonly int idCharacterCount = 14;
        public static readonly int checksumBytes = 4;
        public static readonly int checksumBits = 29;
        public static readonly int checksumCharacterCount = 6;
        private static readonly string prefixPartRegex = "[A-Z0-9]{1,5}";
        private static readonly string dataPartRegex = "[" + Base29EncodedData.alphabet + "]{5}";
		private static readonly Regex whiteSpacePattern = new Regex(@"\s+");
		private static readonly Regex licenseKeyPattern = new Regex( "^(" + prefixPartRegex + ")-(" + prefixPartRegex + ")-(" + dataPartRegex + ")-(" + dataPartRegex + ")-(" + dataPartRegex + ")-(" + dataPartRegex + ")$");
        
        /// <summary>
        /// Takes the leading bytesRequired bytes of the 64-byte SHA-512 digest; more than 64 makes
        /// Array.Copy throw.
        /// </summary>
        public static byte[] HashStringToBytes(String secret, int bytesRequired)
        {
            HashAlgorithm hash = SHA512.Create();
            byte[] ret = new byte[bytesRequired];
            byte[] completeHash = HashStringToBytes(secret);
            Array.Copy(completeHash, 0, ret, 0, bytesRequired);
            return ret;
        }

        public static byte[] HashStringToBytes(String secret)
        {
            HashAlgorithm hash = SHA512.Create();
            // ASCII encoding turns every non-ASCII character into '?', so such characters hash
            // identically.
            Encoding enc = Encoding.ASCII;
            byte[] bytes = enc.GetBytes(secret.ToCharArray());
            hash.TransformFinalBlock(bytes, 0, bytes.Length);
            return hash.Hash;
        }

		/// <summary>
		/// Always big-endian, whatever the host byte order.
		/// </summary>
		private static byte[] longToBytes(long value)
		{
		    byte[] ret = BitConverter.GetBytes (value);
			if (BitConverter.IsLittleEndian) 
            	Array.Reverse(ret);
			return ret;
		}
		
		private static Int64 bytesToLong(byte[] bytes)
		{
			// Reverses the caller's array in place on little-endian hosts; needs at least 8 bytes.
			if (BitConverter.IsLittleEndian) 
            	Array.Reverse(bytes);
			Int64 value = BitConverter.ToInt64 (bytes, 0);
			return value;
		}

		public String Text()
		{
			return "LicenseKey [id=" + this.id + ", productCode=" + productCode + ", typeCode=" + typeCode + "]";
		}

	    public string GetSha512Base64Hash()
	    {
		    // Uses the checksum as typed, not the recomputed one. The 64-byte digest gives 88
		    // Base64 characters.
		    string validKeyString = GetKeyString();
	        var sha512 = HashStringToBytes(validKeyString);
	        string str = Convert.ToBase64String(sha512);
            str = whiteSpacePattern.Replace(str, "");
	        return str;
	    }
	}
}

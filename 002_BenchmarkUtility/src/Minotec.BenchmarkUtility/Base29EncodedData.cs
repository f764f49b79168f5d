/*
 * Turns a byte array into a fixed-width string over a 29-character alphabet and back, treating the
 * bytes as one big-endian unsigned number. valueOf encodes and valueOfEncoded decodes, and both
 * keep the byte array and the string side by side in an immutable instance. Encoding divides a
 * BigInteger by 29 over and over to emit digits. Decoding sums each digit times a growing power of
 * 29, and the two helpers at the end convert between byte arrays and non-negative BigIntegers.
 * Output width comes from the input's bit count rather than from its value, so small values are
 * padded with the first alphabet character.
 */
using System;
using System.Linq;
using System.Numerics;

namespace Minotec.BenchmarkUtility
{
	// Base29-encoded data string.  Base29-encoding suitable for human recognition and manual data entry,
	// inspired by Crockford's Base32.
	public sealed class Base29EncodedData
  {
    public static readonly string alphabet = "2345679ACDEFHJKLMNPQRSTUVWXYZ";
    public static readonly int alphabetSize = alphabet.Length;
		/// <summary>
		/// About 4.858 bits per character, since log2(29) ≈ 4.858; both length calculations divide
		/// or multiply by it.
		/// </summary>
		private static readonly double bitsPerAlphabet = Math.Log(alphabetSize) / Math.Log(2);

    private static readonly int byteBits = 8;
    private static readonly System.Numerics.BigInteger bigIntegerAlphabetSize = new System.Numerics.BigInteger(alphabetSize);

		private readonly byte[] data;
		private readonly string encoded;

		public static Base29EncodedData valueOf(byte[] data)
		{
      var encoded = encode(data);
			return new Base29EncodedData(data, encoded);
		}
			
		/// <summary>
		/// An expectedBytes of zero or less means the byte count derived from the string length is
		/// used instead.
		/// </summary>
		public static Base29EncodedData valueOfEncoded(string encoded, int expectedBytes)
		{
			var data = decode(encoded, expectedBytes);
			return new Base29EncodedData(data, encoded);
		}

		private static string encode(byte[] data)
		{
      var convertee = bytesToBigInteger(data);
      var encodedByteCount = computeEncodedByteCount(data.Length);
      var encodedData = new char[encodedByteCount];
      // Digits are written from the last position backwards, so the most significant digit ends up
      // first; once the value reaches zero, the remaining slots get alphabet[0].
      for (int i = encodedByteCount - 1; i >= 0; i--)
      {
        System.Numerics.BigInteger remainder;
        var quotient = System.Numerics.BigInteger.DivRem(convertee, bigIntegerAlphabetSize, out remainder);
        convertee = quotient;
        encodedData[i] = alphabet[(byte)remainder];
      }
      return new string(encodedData);
		}

    private static byte[] decode(string encoded, int expectedBytes)
    {
			// The length is rounded up from bits, so it can exceed the byte count that was
			// encoded: 27 characters give ceil(27 × 4.858 / 8) = 17 bytes, although 16 bytes
			// encode to 27 characters. A caller can pass expectedBytes to get the original count
			// back.
			var originalByteCount = computeDecodedByteCount(encoded.Length);
			int byteCount;
			if (expectedBytes > 0)
			{
				if (originalByteCount < expectedBytes)
				{
					throw new ArgumentException("Message of given length can't produce expected number of bytes");
				}
				byteCount = expectedBytes;
			}
			else
			{
				byteCount = originalByteCount;
			}

			var toConvert = new System.Numerics.BigInteger(0);
      var bigRadix = new System.Numerics.BigInteger(1);
      for (int i = encoded.Length - 1; i >= 0; i--)
      {
        // IndexOf is case-sensitive, so a lowercase letter is rejected here as not in the
        // alphabet.
        var hopefullyNotSignedByte = alphabet.IndexOf(encoded[i]);
        if (hopefullyNotSignedByte == -1)
        {
          throw new ArgumentException("Not in alphabet");
        }
        toConvert += bigRadix * hopefullyNotSignedByte;
        bigRadix *= bigIntegerAlphabetSize;
      }
			return bigIntegerToBytes(toConvert, byteCount);
    }

    private static int computeEncodedByteCount(int byteCount)
    {
      // Example: 16 bytes are 128 bits, and 128 / 4.858 ≈ 26.35 rounds up to 27 characters; 1 byte
      // gives ceil(1.65) = 2.
      var bits = byteCount * byteBits;
      var encodedByteCount = bits / bitsPerAlphabet;
      var encodedByteCeil = Math.Ceiling(encodedByteCount);
      return (int)encodedByteCeil;
    }


    private static int computeDecodedByteCount(int byteCount)
    {
      var bits = byteCount * bitsPerAlphabet;
      var decodedByteCount = bits / byteBits;
			var decodedByteCount_ceil = Math.Ceiling(decodedByteCount);
			return (int)decodedByteCount_ceil;
    }
    
		private Base29EncodedData(byte[] data, string encoded)
		{
			this.data = data;
			this.encoded = encoded;
		}

    public int ByteCount { get { return data.Length; } }
    public int EncodedByteCount { get { return encoded.Length; } }
		/// <summary>
		/// Returns a copy, so callers cannot change the stored bytes through this property.
		/// </summary>
		public byte[] Data { get { return (byte[])data.Clone(); } }
    public string Encoded { get { return encoded; } }


    private static System.Numerics.BigInteger bytesToBigInteger(byte[] data)
    {
      // The BigInteger constructor wants the bytes in reverse order,
      // and then it is assumed to be a positive number...
      var extended_little_endian = new byte[data.Length + 1];
      // Copying to offset 1 leaves a zero byte in front of the most significant byte. After the
      // reversal it becomes the top byte and keeps the value non-negative.
      data.CopyTo(extended_little_endian, 1);
			Array.Reverse(extended_little_endian);
			return new System.Numerics.BigInteger(extended_little_endian);
    }
		
		private static byte[] bigIntegerToBytes(System.Numerics.BigInteger input, int size)
		{
			// ToByteArray gives little-endian two's-complement bytes; after reversing, index 0 is
			// the most significant byte.
			var numbers_from_little_end = input.ToByteArray();
			Array.Reverse(numbers_from_little_end);

			var ret = new byte[size];

			// Example: 0x80 with size 1 comes back as [0x00, 0x80], so the leading sign byte is
			// dropped to give [0x80].
			if (numbers_from_little_end.Length - 1 == size && numbers_from_little_end[0] == 0)
			{
				// There is always the lowest byte with a sign flag so the
				// result will be one byte longer (positive number...)
				Array.Copy(numbers_from_little_end, 1, ret, 0, size);
			}
			else
			{
				// The input is too long!
				if (numbers_from_little_end.Length > size)
				{
					// Reached when the decoded number needs more than size bytes, for instance a
					// string whose value exceeds what expectedBytes can hold.
					throw new ArgumentException("Parameter input wont fit in size bytes");
				}
				// Shorter results are right-aligned and left-padded with zeros: the value 5 with
				// size 2 becomes [0x00, 0x05].
				Array.Copy(numbers_from_little_end, 0, ret, size - numbers_from_little_end.Length, numbers_from_little_end.Length);
			}
			return ret;
		}
	}
}

using System;
using System.Text;
using System.Security.Cryptography;
using System.IO.IsolatedStorage;
using System.IO;

namespace Minotec.BenchmarkUtility
{
	/// <summary>
	/// Holds install, activation and key values in per-user, per-assembly isolated storage, so
	/// nothing goes to the registry.
	/// </summary>
	public class Identifier
	{
		private const string m_InstallIdFile = "install_id.dat";
		private const string m_ActivationFile = "activation_id.dat";
		private const string m_ProductKeyFile = "key.dat";

		private static string m_ApplicationId = "";
		private static string m_Key = null;
		private static string m_ActivationID = null;

		public static string ApplicationId
		{ get { return m_ApplicationId; } set { m_ApplicationId = value;  } }

		// Installation ID is totally file based since we do not want
		// to write anything to Registry.
		public static string InstallId
		{
			// Not cached, so each read opens storage again. The first call creates the file and
			// later calls return what it holds.
			get
			{
				string installId = "";
				// CreateNew below throws if another caller creates the file between the check and
				// the write.
				IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForAssembly();

				// The pattern is the exact file name, so the loop only confirms an exact match.
				string[] files = storage.GetFileNames( m_InstallIdFile );
				bool fileExists = false;

				foreach( string file in files )
				{
					if( file == m_InstallIdFile )
					{
						fileExists = true;
						break;
					}
				}

				// If the file exists then we can just read it
				if(fileExists)
				{
					IsolatedStorageFileStream readStream = new IsolatedStorageFileStream( m_InstallIdFile, FileMode.Open, FileAccess.Read, FileShare.Read, storage );
					// Only the first 128 bytes are read, which a 36-character GUID fits.
					byte[] data = new byte[128];

					int length = readStream.Read( data, 0, data.Length );
					readStream.Close();

					installId = Encoding.ASCII.GetString( data, 0, length );
				}
				// If no file, we must create a new ID
				else
				{
					// Use a GUID here because we do not want to write registry
					installId = RandomId;

					// Then create a new file to store the Installation ID
					IsolatedStorageFileStream writeStream = new IsolatedStorageFileStream( m_InstallIdFile,
						FileMode.CreateNew, FileAccess.Write, FileShare.None, storage );

					// Use ASCII coding to store the ID since we should not store any i18n stuff
					byte[] data = Encoding.ASCII.GetBytes( installId );

					// Write data to the stream and close
					writeStream.Write( data, 0, data.Length );
					writeStream.Close();
				}

				storage.Close();

				return installId;
			}
		}

		// Key
		public static string Key
		{
			get
			{
				// Cached after the first read. A missing file leaves "", which is not re-read, and
				// changing ApplicationId later does not re-read either.
				if( null == m_Key )
				{
					m_Key = "";

					// The file name depends on ApplicationId, so set that first: for "app" the
					// file is "app_key.dat".
					ReadFile( m_ApplicationId + '_' + m_ProductKeyFile, out m_Key );
				}

				return m_Key;
			}

			set
			{
				// Writes only on change. An exception from WriteFile leaves the cached value as it
				// was.
				if( value != m_Key )
				{
					bool result = WriteFile( m_ApplicationId + '_' + m_ProductKeyFile, value );

					if( true == result )
					{
						m_Key = value;
					}
				}
			}
		}

		// Activation ID
		public static string ActivationID
		{
			get
			{
				// As with Key, read once and "" when the file cannot be read.
				if( null == m_ActivationID )
				{
					m_ActivationID = "";

					ReadFile( m_ApplicationId + '_' + m_ActivationFile, out m_ActivationID );
				}

				return m_ActivationID;
			}

			set
			{
				if( value != m_ActivationID )
				{
					bool result = WriteFile( m_ApplicationId + '_' + m_ActivationFile, value );

					if( true == result )
					{
						m_ActivationID = value;
					}
				}
			}
		}

		// Returns string type, SHA-512 hashed product key in Base64
		public static string KeyHash
		{
			get
			{
				string keyString = Key;

				// An empty or unreadable key gives "" rather than a hash of no bytes.
				if( "" == keyString )
				{
					return "";
				}

				// Convert the key string to bytes
				byte[] characters = Encoding.ASCII.GetBytes( keyString );

				// Do the hashing stuff
				HashAlgorithm hashAlgorithm = new SHA512Managed();
				byte[] hashBytes = hashAlgorithm.ComputeHash( characters );
				// The 64 hash bytes encode to 88 Base64 characters.
				string hash_string = Convert.ToBase64String( hashBytes );

				return hash_string;
			}
		}

		// Benchmarking, generate a simple random for the run
		public static string RandomId
		{
			get
			{
				// Default GUID format is 36 characters with hyphens, here upper-cased.
				string result = Guid.NewGuid().ToString().ToUpperInvariant();

				return result;
			}
		}

		// Read file, read a file indicated by name and return it as a string,
		private static bool ReadFile( string filename, out string data )
		{
			// Try...catch structure to make this safe function. Accessing
			// IsolatedStorage or a missing file can result in an exception
			try
			{
				IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForAssembly();

				IsolatedStorageFileStream readStream = new IsolatedStorageFileStream( filename, FileMode.Open,
					FileAccess.Read, FileShare.Read, storage );
				// Anything past 128 bytes is ignored, and bytes are decoded as ASCII.
				byte[] dataArray = new byte[128];

				int length = readStream.Read( dataArray, 0, dataArray.Length );

				readStream.Close();
				storage.Close();

				data = Encoding.ASCII.GetString( dataArray, 0, length );
			}
			catch( Exception )
			{
				// Any failure, a missing file included, gives "" and false.
				data = "";

				// Something went wrong, return with failed status
				return false;
			}

			// No issues, return success
			return true;
		}

		// Writes a string into given file
		private static bool WriteFile( string filename, string data )
		{
			// Unlike ReadFile, exceptions here reach the caller, and true is returned only after
			// the write completes.
			IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForAssembly();

			IsolatedStorageFileStream writeStream = new IsolatedStorageFileStream( filename, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None, storage );
			// OpenOrCreate keeps old contents, so truncating first stops a shorter value leaving
			// the old value's tail.
			writeStream.SetLength( 0 );

			byte[] array = Encoding.ASCII.GetBytes( data );

			writeStream.Write( array, 0, array.Length );
			writeStream.Close();
			storage.Close();

			return true;
		}
	}
}

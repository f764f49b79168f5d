/*
 * Keeps the feature list returned by key validation and stores the product key and an installation
 * id in per-user, per-assembly isolated storage. Either Validate method passes the key to
 * KeyValidator and stores the resulting XElement, which GetFeatureValue then queries by name.
 * SetInstallationId must come before SaveKey, because SaveKey saves whatever id is in memory at
 * that moment. IsKeyFromThisInstallation compares the saved id with the one in memory. Both files
 * hold ASCII text that is read back with one Read of at most 128 bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace UiCore.Code
{
	public class FeatureManager
	{
		const string m_ProductKeyFile = "3dmark_11_product_key.dat";
		const string m_InstallIdFile = "3dmark_11_install_id.dat";
		string m_InstallId = "";

		XElement m_Features;

		public FeatureManager()
		{
		}

		public void ValidateKeyOffline(string key)
		{
			var validator = new KeyValidator();
			string tmp;
			// Offline validation passes empty version and locale strings, and both out values go
			// to the same discarded variable.
			m_Features = validator.ValidateKey(key, false, "", "", "", out tmp, out tmp);
		}

		public void ValidateKeyOnline(string key, string benchmarkVersion, string systemInfoVersion, string locale, out string uiMessage, out string infoUrl)
		{
			var validator = new KeyValidator();
			m_Features = validator.ValidateKey(key, true, benchmarkVersion, systemInfoVersion, locale, out uiMessage, out infoUrl);
		}

		public string LoadKey()
		{
			try
			{
				IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForAssembly();
				var stream = new IsolatedStorageFileStream(
				m_ProductKeyFile,
				FileMode.Open,
				storage
				);

				var buffer = new byte[128];
				int len = stream.Read(buffer, 0, buffer.Length);
				stream.Close();
				storage.Close();

				return Encoding.ASCII.GetString(buffer, 0, len);
			}
			catch (Exception)
			{
				// suppress exception:
				// an unreadable or missing file is treated as no stored key
				return "";
			}
		}

		public void SaveKey(string key)
		{
			IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForAssembly();
			var stream = new IsolatedStorageFileStream(
				m_ProductKeyFile,
				FileMode.OpenOrCreate,
				storage
				);
			// Truncating after OpenOrCreate stops a shorter new key from leaving trailing bytes of
			// an older, longer key.
			stream.SetLength(0);
			byte[] buffer = Encoding.ASCII.GetBytes(key);
			stream.Write(buffer, 0, buffer.Length);
			stream.Close();
			storage.Close();

			SaveInstallationId();
		}

		public string GetFeatureValue(string name)
		{
			// Needs a prior Validate call to set m_Features. Returns the Value of the first child
			// whose Name equals name, or null when nothing matches. A match with no Value child
			// also gives null through the string cast.
			IEnumerable<string> q = from feature in m_Features.Elements()
									where (string)feature.Element("Name") == name
									select (string)feature.Element("Value");
			if (q.Count() > 0)
			{
				return q.First();
			}
			else
			{
				return null;
			}
		}

		public void SetInstallationId(string id)
		{
			m_InstallId = id;
		}

		public bool IsKeyFromThisInstallation()
		{
			string storedId = "";
			try {
				IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForAssembly();
				var stream = new IsolatedStorageFileStream(
					m_InstallIdFile,
					FileMode.Open,
					storage
					);

				var buffer = new byte[128];
				int len = stream.Read(buffer, 0, buffer.Length);
				stream.Close();
				storage.Close();

				storedId = Encoding.ASCII.GetString(buffer, 0, len);
			}
			catch (Exception)
			{
				// A missing or unreadable id file means the key is not treated as belonging to
				// this installation.
				return false;
			}
			return storedId == m_InstallId;
		}

		private void SaveInstallationId()
		{
			IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForAssembly();
			var stream = new IsolatedStorageFileStream(
				m_InstallIdFile,
				FileMode.OpenOrCreate,
				storage
				);
			stream.SetLength(0);
			byte[] buffer = Encoding.ASCII.GetBytes(m_InstallId);
			stream.Write(buffer, 0, buffer.Length);
			stream.Close();
			storage.Close();
		}
	}
}

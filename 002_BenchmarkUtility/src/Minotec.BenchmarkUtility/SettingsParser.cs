using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Minotec.BenchmarkUtility
{
	/// <summary>
	/// Reads the values of a settings block:
	/// &lt;settings&gt;&lt;setting&gt;&lt;name/&gt;&lt;value/&gt;&lt;/setting&gt;...&lt;/settings&gt;.
	/// A name may repeat; a single value is the last one given.
	/// </summary>
	internal class SettingsParser : ISettingsParser
	{
		private XElement m_Settings = new XElement("settings");

		internal SettingsParser()
		{
		}

		/// <summary>
		/// The settings block.
		/// </summary>
		public XElement Settings
		{
			get { return m_Settings; }
			set { m_Settings = value; }
		}

		/// <summary>
		/// Parses the settings block from XML.
		/// </summary>
		/// <param name="xml">The settings XML.</param>
		public void SetXml(string xml)
		{
			m_Settings = XElement.Parse(xml);
		}

		public IEnumerable<string> GetValues(string name)
		{
			return from setting in m_Settings.Elements("setting")
				   where (string)setting.Element("name") == name
				   select (string)setting.Element("value") ?? "";
		}

		/// <summary>
		/// Returns the value of a setting.
		/// </summary>
		/// <exception cref="KeyNotFoundException">The setting is not there.</exception>
		public string GetValue(string name)
		{
			string value = GetValue(name, null);
			if (value == null)
			{
				throw new KeyNotFoundException("Setting " + name + " not found");
			}
			return value;
		}

		public string GetValue(string name, string defaultvalue)
		{
			return GetValues(name).DefaultIfEmpty(defaultvalue).Last();
		}

		public long GetLongValue(string name)
		{
			return long.Parse(GetValue(name), CultureInfo.InvariantCulture);
		}

		public long GetLongValue(string name, long defaultvalue)
		{
			string value = GetValue(name, null);
			return value == null ? defaultvalue : long.Parse(value, CultureInfo.InvariantCulture);
		}

		public double GetDoubleValue(string name)
		{
			return double.Parse(GetValue(name), CultureInfo.InvariantCulture);
		}

		public double GetDoubleValue(string name, double defaultvalue)
		{
			string value = GetValue(name, null);
			return value == null ? defaultvalue : double.Parse(value, CultureInfo.InvariantCulture);
		}

		public bool GetBoolValue(string name)
		{
			return bool.Parse(GetValue(name).Trim());
		}

		public bool GetBoolValue(string name, bool defaultvalue)
		{
			string value = GetValue(name, null);
			return value == null ? defaultvalue : bool.Parse(value.Trim());
		}

		/// <summary>
		/// Returns the value of a setting joined with the base data path.
		/// </summary>
		public string GetDataFilePath(string name)
		{
			return JoinPath(SettingName.BaseDataPath, GetValue(name));
		}

		/// <summary>
		/// Returns the value of a setting joined with the base data path, where the archives lie.
		/// </summary>
		public string GetArchiveFilePath(string name)
		{
			return JoinPath(SettingName.BaseDataPath, GetValue(name));
		}

		/// <summary>
		/// Returns the value of a setting joined with the base binary path.
		/// </summary>
		public string GetBinFilePath(string name)
		{
			return JoinPath(SettingName.BaseBinaryPath, GetValue(name));
		}

		/// <summary>
		/// Returns the value of a setting joined with the base temp path.
		/// </summary>
		public string GetTempFilePath(string name)
		{
			return JoinPath(SettingName.BaseTempPath, GetValue(name));
		}

		/// <summary>
		/// Returns a new file name in the base temp path at each call, made from the value of a setting.
		/// </summary>
		public string GetUniqueTempFilePath(string name)
		{
			string fileName = GetValue(name);
			string unique = Path.GetFileNameWithoutExtension(fileName) + "_" + Guid.NewGuid().ToString("N") + Path.GetExtension(fileName);
			return JoinPath(SettingName.BaseTempPath, unique);
		}

		private string JoinPath(string basePathName, string fileName)
		{
			return Path.Combine(GetValue(basePathName, ""), fileName);
		}

		/// <summary>
		/// Returns the settings XML, indented over several lines.
		/// </summary>
		public override string ToString()
		{
			return m_Settings.ToString();
		}

		/// <summary>
		/// Returns the settings XML with the settings sorted by name, so that equal settings give equal strings.
		/// </summary>
		public string ToNormalizedString()
		{
			XElement sorted = new XElement("settings",
				m_Settings.Elements("setting").OrderBy(setting => (string)setting.Element("name"), StringComparer.Ordinal));
			return sorted.ToString();
		}
	}
}

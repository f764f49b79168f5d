using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Minotec.BenchmarkUtility
{
	/// <summary>
	/// Describes the application, its settings, files and the system in the application_info of a benchmark document.
	/// </summary>
	internal class ApplicationInfoBuilder : IApplicationInfoBuilder
	{
		private XElement m_Benchmark = new XElement("benchmark");

		internal ApplicationInfoBuilder()
		{
		}

		public void SetBenchmarkXml(XElement resultXml)
		{
			m_Benchmark = resultXml;
		}

		public XElement GetBenchmarkXml()
		{
			return m_Benchmark;
		}

		public void AddInfo(string name, string value)
		{
			ApplicationInfo.Add(new XElement("info", new XElement("name", name), new XElement("value", value)));
		}

		/// <summary>
		/// Adds an info whose value holds the XML given.
		/// </summary>
		public void AddInfoXml(string name, string xmlString)
		{
			ApplicationInfo.Add(new XElement("info", new XElement("name", name), new XElement("value", XElement.Parse(xmlString))));
		}

		public void AddTimeInfo(string name, DateTime time)
		{
			AddInfo(name, time.ToString("o", CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Returns the value of the first info of the name, or null.
		/// </summary>
		public string GetInfo(string name)
		{
			XElement value = FindValue("info", name);
			return value == null ? null : value.Value;
		}

		public XElement GetInfoXml(string name)
		{
			XElement value = FindValue("info", name);
			return value == null ? null : value.Elements().FirstOrDefault();
		}

		public DateTime? GetTimeInfo(string name)
		{
			string value = GetInfo(name);
			if (value == null)
			{
				return null;
			}
			return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
		}

		/// <summary>
		/// Sets a user setting, in place of the one of the same name.
		/// </summary>
		public void AddUserSetting(string name, string value)
		{
			ApplicationInfo.Elements("user_setting").Where(setting => (string)setting.Element("name") == name).Remove();
			ApplicationInfo.Add(new XElement("user_setting", new XElement("name", name), new XElement("value", value)));
		}

		public string GetUserSetting(string name)
		{
			XElement value = FindValue("user_setting", name);
			return value == null ? null : value.Value;
		}

		public void AddFile(string fileName, string basePath)
		{
			AddFile(fileName, basePath, null);
		}

		/// <summary>
		/// Adds a reference to a file, by its path relative to the base path.
		/// </summary>
		public void AddFile(string fileName, string basePath, string displayName)
		{
			string fullBase = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string fullName = Path.GetFullPath(Path.Combine(basePath, fileName));
			string relativeName = fullName.StartsWith(fullBase) ? fullName.Substring(fullBase.Length) : fullName;

			XElement file = new XElement("file", new XElement("name", relativeName.Replace(Path.DirectorySeparatorChar, '/')));
			if (displayName != null)
			{
				file.Add(new XElement("display_name", displayName));
			}
			ApplicationInfo.Add(file);
		}

		/// <summary>
		/// Adds the system's CPU, GPU, OS and memory as infos, and its full information.
		/// </summary>
		public void AddSystemInfo(ISystemInfo systemInfo)
		{
			AddInfo(ApplicationInfoName.SystemCPU, systemInfo.GetCPUName());
			AddInfo(ApplicationInfoName.SystemGPU, systemInfo.GetGPUName());
			AddInfo(ApplicationInfoName.SystemOS, systemInfo.GetOperatingSystem());
			AddInfo(ApplicationInfoName.SystemMemory, systemInfo.GetMemory().ToString(CultureInfo.InvariantCulture));

			ApplicationInfo.Elements("systeminfo").Remove();
			ApplicationInfo.Add(new XElement("systeminfo", XElement.Parse(systemInfo.GetXML())));
		}

		private XElement ApplicationInfo
		{
			get
			{
				XElement applicationInfo = m_Benchmark.Element("application_info");
				if (applicationInfo == null)
				{
					applicationInfo = new XElement("application_info");
					m_Benchmark.Add(applicationInfo);
				}
				return applicationInfo;
			}
		}

		private XElement FindValue(string elementName, string name)
		{
			return m_Benchmark.Elements("application_info").Elements(elementName)
				.Where(element => (string)element.Element("name") == name)
				.Elements("value").FirstOrDefault();
		}
	}
}

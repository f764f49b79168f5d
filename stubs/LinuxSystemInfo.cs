// Stand-in for the maker's SystemInfo COM component (dalvatro.MinotecSystemInfo), which SystemInfo2 drives on Windows
// and which Mono on Linux cannot activate. It is the ISystemInfo that tests and the example hand to the callers that take
// one. It reads what Linux tells: the CPU from /proc/cpuinfo, the memory from /proc/meminfo, the OS from /etc/os-release,
// the current CPU clock from /sys or /proc where they have one (else 0). It sees no GPU.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Minotec.BenchmarkUtility.Stubs
{
	public class LinuxSystemInfo : ISystemInfo
	{
		private const string m_EmptyXml = "<SystemInfo></SystemInfo>";
		private const string m_NoGpu = "N/A";

		private string m_Xml = m_EmptyXml;
		private ulong m_CpuClock;

		public void Init()
		{
		}

		public void Deinit()
		{
		}

		/// <summary>
		/// Gathers the system information into the SystemInfo XML.
		/// </summary>
		public void Collect()
		{
			UpdateCPU();
			XElement xml = new XElement("SystemInfo",
				new XElement("CPU",
					new XElement("Name", GetCPUName()),
					new XElement("Vendor", GetCPUVendor()),
					new XElement("ClockMHz", m_CpuClock)),
				new XElement("GPU",
					new XElement("Name", GetGPUName()),
					new XElement("Count", GetMultiGPUCount())),
				new XElement("OS", GetOperatingSystem()),
				new XElement("Memory", new XElement("TotalKiB", GetMemory())));
			m_Xml = xml.ToString();
		}

		public bool Collecting
		{
			get { return false; }
		}

		public string GetXML()
		{
			return m_Xml;
		}

		public string GetStyledXML(string style)
		{
			return m_Xml;
		}

		public byte[] GetUTF8XML()
		{
			return Encoding.UTF8.GetBytes(m_Xml);
		}

		public string GetGuid()
		{
			return "";
		}

		public string GetCPUName()
		{
			Dictionary<string, string> cpu = ReadFields("/proc/cpuinfo", ':');
			if (cpu.ContainsKey("model name"))
			{
				return cpu["model name"];
			}
			if (cpu.ContainsKey("CPU implementer"))
			{
				return "CPU implementer " + cpu["CPU implementer"] + " part " + Field(cpu, "CPU part");
			}
			return "Unknown";
		}

		public string GetCPUVendor()
		{
			Dictionary<string, string> cpu = ReadFields("/proc/cpuinfo", ':');
			return Field(cpu, "vendor_id") ?? Field(cpu, "CPU implementer") ?? "Unknown";
		}

		public string GetGPUName()
		{
			return m_NoGpu;
		}

		public int GetMultiGPUCount()
		{
			return 0;
		}

		public string GetOperatingSystem()
		{
			return (Field(ReadFields("/etc/os-release", '='), "PRETTY_NAME") ?? Environment.OSVersion.ToString()).Trim('"');
		}

		/// <summary>
		/// Returns the total memory in KiB.
		/// </summary>
		public ulong GetMemory()
		{
			string total = Field(ReadFields("/proc/meminfo", ':'), "MemTotal");
			return total == null ? 0 : ulong.Parse(total.Split(' ')[0], CultureInfo.InvariantCulture);
		}

		public string GetStorageInfo()
		{
			return "<Storage_Info></Storage_Info>";
		}

		/// <summary>
		/// Returns the CPU clock of the last UpdateCPU in MHz, 0 when this machine does not tell it.
		/// </summary>
		public ulong GetCPUMaxClock()
		{
			return m_CpuClock;
		}

		public ulong GetCPUIdleClock()
		{
			return 0;
		}

		public ulong GetGPUEngineClock()
		{
			return 0;
		}

		public ulong GetGPUMemoryClock()
		{
			return 0;
		}

		/// <summary>
		/// Reads the current CPU clock.
		/// </summary>
		public void UpdateCPU()
		{
			const string scalingFrequency = "/sys/devices/system/cpu/cpu0/cpufreq/scaling_cur_freq";
			string cpuMhz = Field(ReadFields("/proc/cpuinfo", ':'), "cpu MHz");
			if (File.Exists(scalingFrequency))
			{
				m_CpuClock = ulong.Parse(File.ReadAllText(scalingFrequency).Trim(), CultureInfo.InvariantCulture) / 1000;
			}
			else if (cpuMhz != null)
			{
				m_CpuClock = (ulong)double.Parse(cpuMhz, CultureInfo.InvariantCulture);
			}
			else
			{
				m_CpuClock = 0;
			}
		}

		public void UpdateGPU()
		{
		}

		public void UpdateApplications()
		{
		}

		public void UpdateProcesses()
		{
		}

		public void BeginMonitoring(int interval)
		{
		}

		public void PauseMonitoring(bool pause)
		{
		}

		public void MonitoringMark(long id)
		{
		}

		public void EndMonitoring()
		{
		}

		public string GetXMLVersion()
		{
			return "1.0";
		}

		public string GetBinaryVersion()
		{
			return "1.0.0.0";
		}

		// Reads "name<separator>value" lines; the first value of a name is kept.
		private static Dictionary<string, string> ReadFields(string path, char separator)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			if (File.Exists(path))
			{
				foreach (string line in File.ReadAllLines(path).Where(line => line.IndexOf(separator) > 0))
				{
					int split = line.IndexOf(separator);
					string name = line.Substring(0, split).Trim();
					if (!fields.ContainsKey(name))
					{
						fields[name] = line.Substring(split + 1).Trim();
					}
				}
			}
			return fields;
		}

		private static string Field(Dictionary<string, string> fields, string name)
		{
			string value;
			return fields.TryGetValue(name, out value) ? value : null;
		}
	}
}

/*
 * Builds benchmark XML in memory: settings are name and value pairs under setting elements, a set
 * holds a name, optional settings and workloads, and the benchmark adds the example's binary
 * settings to the settings it is given.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Tests
{
	/// <summary>
	/// Builds benchmark definitions whose workloads are the example's prime counting processes.
	/// </summary>
	public static class Definition
	{
		/// <summary>
		/// Takes name, value, name, value; an odd count throws IndexOutOfRangeException.
		/// </summary>
		public static XElement Settings(params string[] nameValues)
		{
			XElement settings = new XElement("settings");
			for (int i = 0; i < nameValues.Length; i += 2)
			{
				settings.Add(new XElement("setting", new XElement("name", nameValues[i]), new XElement("value", nameValues[i + 1])));
			}
			return settings;
		}

		/// <summary>
		/// Appends the binary path, Example.exe and an empty wrapper binary to the caller's own
		/// settings element.
		/// </summary>
		public static XElement Benchmark(XElement settings, params XElement[] sets)
		{
			settings.Add(Settings("base_binary_path", AppDomain.CurrentDomain.BaseDirectory, "binary", "Example.exe", "workload_wrapper_binary", "").Elements());
			return new XElement("benchmark", settings, sets);
		}

		/// <summary>
		/// A null settings adds nothing to the set.
		/// </summary>
		public static XElement Set(string name, XElement settings, params XElement[] workloads)
		{
			return new XElement("set", new XElement("name", name), settings, workloads);
		}

		public static XElement Workload(string name, params string[] settings)
		{
			return new XElement("workload", new XElement("name", name), Settings(settings));
		}

		/// <summary>
		/// The video chat set: a playback that works extra while the encoding works.
		/// </summary>
		public static XElement VideoChat(XElement settings)
		{
			return Set("Pcm8VideoChat", settings,
				Workload("Pcm8VideoChatVideoPlayback1", "prime_limit", "20000", "work_extra", "true"),
				Workload("Pcm8VideoChatVideoEncoding", "prime_limit", "100000"));
		}
	}
}

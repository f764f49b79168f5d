/*
 * A closed set of named data sources, each created once as a static instance and registered in a
 * shared list so it can be found again by its Name. Name is the identifier used in series key
 * text; UiName is the display label.
 */
using System.Collections.Generic;

namespace Minotec.BenchmarkUtility.Monitoring
{
	public class DataSourceType
	{
		/// <summary>
		/// Static initializers run in declaration order, so this list must stay above the instances
		/// whose constructors add to it.
		/// </summary>
		private static List<DataSourceType> AllObjects = new List<DataSourceType>();

		public static readonly DataSourceType Unknown = new DataSourceType("Unknown", "");
		public static readonly DataSourceType CpuId = new DataSourceType("CpuZ", "CPUID");
		public static readonly DataSourceType GpuZ = new DataSourceType("GPU-Z", "GPUZ");
		public static readonly DataSourceType Benchmark = new DataSourceType("", "BM");
		public static readonly DataSourceType NvApi = new DataSourceType("Nvidia API", "NVAPI");
		public static readonly DataSourceType ADLApi = new DataSourceType("AMD API", "ADL");
		public static readonly DataSourceType RootCollector = new DataSourceType("SystemInfo", "RootCollector");

		public readonly string UiName;
		public readonly string Name;

		private DataSourceType(string UiName, string Name)
		{
			this.UiName = UiName;
			this.Name = Name;
			AllObjects.Add(this);
		}

		/// <summary>
		/// Matches on Name, not UiName, returns the first match, and falls back to Unknown instead
		/// of null for any unmatched name. For example, "CpuZ" is a UiName and so yields Unknown,
		/// while "CPUID" yields CpuId.
		/// </summary>
		static public DataSourceType FindByName(string name)
		{
			foreach (var dsType in AllObjects)
				if (dsType.Name == name)
					return dsType;

			return Unknown;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}

/*
 * Identifies one series of per-core CPU readings, either core clock or core temperature, by data
 * source, processor index, core index and sampling info. Its Name is the text that
 * SeriesKeyUtil.parseByName splits back into the same fields.
 */
using System.Collections.Generic;

namespace Minotec.BenchmarkUtility.Monitoring
{
	public struct CpuCoreSeriesKey : SeriesKey
	{
		/// <summary>
		/// SeriesKeyUtil builds this key type only for variable types in this list, and only when
		/// the name has four '/'-separated parts.
		/// </summary>
		static public ICollection<VariableType> VariableTypes = new List<VariableType>(
			new VariableType[] { VariableType.ProcessorCoreClockFrequency, VariableType.ProcessorCoreTemperature }).AsReadOnly();

		private readonly DataSourceType dsType;
		private readonly VariableType varType;
		private readonly int processorIndex;
		private readonly int coreIndex;
		private readonly SamplingInfo samplingInfo;

		public CpuCoreSeriesKey(SamplingInfo samplingInfo, DataSourceType dsType, VariableType varType, int processorIndex, int coreIndex)
		{
			this.dsType = dsType;
			this.varType = varType;
			this.processorIndex = processorIndex;
			this.coreIndex = coreIndex;
			this.samplingInfo = samplingInfo;
		}

		 
		public string Name
		{
			get
			{
				// Example: the CpuId source, core temperature, processor 0, core 1, sampled every
				// 1000 ms gives "CPUID/ProcessorCoreTemperature/0/1:I1000".
				return dsType.Name + "/" + varType.Name + "/" + processorIndex + "/" + coreIndex + ":" + samplingInfo.ToString();
			}
		}

		public UnitType SeriesUnit
		{
			get
			{
				// Any other variable type yields UnitType.Unknown.
				if (varType == VariableType.ProcessorCoreClockFrequency)
					return UnitType.Mhz;
				else if (varType == VariableType.ProcessorCoreTemperature)
					return UnitType.Celsius;
				else
					return UnitType.Unknown;
			}
		}

		 
		public VariableType VariableType
		{
			get
			{
				return varType;
			}
		}

		public SamplingInfo SamplingInfo
		{
			get
			{
				return samplingInfo;
			}
		}

		public DataSourceType DataSourceType
		{
			get
			{
				return dsType;
			}
		}

		 
	}
}

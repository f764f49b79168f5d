/*
 * Keeps the fixed, read-only list of every UiDataType the UI can show and looks one up by its
 * reported variable type. The list is built once in the static constructor: two per-core maximum
 * types, two simple types and one entry for each GPU variable type.
 */
using System;
using System.Collections.Generic;

namespace Minotec.BenchmarkUtility.Monitoring
{
	public class UiDataTypes
    {
		static private IList<UiDataType> uiDataTypes;

		/// <summary>
		/// GetBy returns the first match, so list order decides which entry wins if two report the
		/// same variable type.
		/// </summary>
		static UiDataTypes()
		{
			List<UiDataType> uiTypes = new List<UiDataType>();
			uiTypes.Add(new UiDataTypeAggregateMax(UnitType.Mhz, VariableType.CpuFrequency, VariableType.ProcessorCoreClockFrequency));
			uiTypes.Add(new UiDataTypeAggregateMax(UnitType.Celsius, VariableType.CpuTemperature, VariableType.ProcessorCoreTemperature));
			uiTypes.Add(new UiDataTypeSimple(UnitType.FramesPerSecond, VariableType.FramesPerSecond));
			uiTypes.Add(new UiDataTypeSimple(UnitType.Watts, VariableType.CpuPowerConsumption));
			foreach (VariableType vt in GpuSeriesKey.VariableTypes)
				uiTypes.Add(new UiDataTypeGpuVariable(vt));
			uiDataTypes = uiTypes.AsReadOnly();
		}

		static public IList<UiDataType> All { get { return uiDataTypes; } }

		/// <summary>
		/// VariableType has no Equals override, so the comparison is by reference against the
		/// shared static instances.
		/// </summary>
		static public UiDataType GetBy(VariableType varType)
		{
			foreach (var item in uiDataTypes)
				if (item.VariableType == varType)
					return item;
			throw new ArgumentException("No monitoring UiDataType for VariableType " + varType);
		}

	}
}

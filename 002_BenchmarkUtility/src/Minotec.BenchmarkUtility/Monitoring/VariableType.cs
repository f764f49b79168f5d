/*
 * A closed set of monitored quantities, each a static instance with a display label, a Name used
 * inside series key text, and the unit its series is measured in. Every instance registers itself
 * in a shared list, so FindByName can map key text back to the instance, falling back to Unknown.
 * Instances are compared by reference, for example in SeriesKeyUtil and UiDataTypes.GetBy. Some
 * entries are raw per-core readings, and others are the CPU-wide values that UiDataTypes derives
 * from them.
 */
using System;
using System.Collections.Generic;

namespace Minotec.BenchmarkUtility.Monitoring
{
	/** 
	 * Type of the data this Series contains; 
	 **/

	public class VariableType
	{
		/// <summary>
		/// Static initializers run in text order, so this list must stay above the instances whose
		/// constructors add to it.
		/// </summary>
		private static List<VariableType> AllObjects = new List<VariableType>();

		public static readonly VariableType Unknown = new VariableType("Unknown", "");
		public static readonly VariableType ProcessorCoreClockFrequency = new VariableType("Core Clock", "ProcessorCoreClockFrequency", UnitType.Mhz);
		public static readonly VariableType ProcessorCoreTemperature = new VariableType("Core Temperature", "ProcessorCoreTemperature", UnitType.Celsius);
		/// <summary>
		/// FindByName matches the Name string "AllProcessorsPowerConsumption", not the field name,
		/// so series keys must carry that text.
		/// </summary>
		public static readonly VariableType CpuPowerConsumption = new VariableType("CPU Power Consumption", "AllProcessorsPowerConsumption", UnitType.Watts);
		/// <summary>
		/// UiDataTypes maps these two to the maximum over the per-core clock and temperature
		/// series.
		/// </summary>
		public static readonly VariableType CpuFrequency = new VariableType("CPU Frequency", "CpuFrequency", UnitType.Mhz);
		public static readonly VariableType CpuTemperature = new VariableType("CPU Temperature", "CpuTemperature", UnitType.Celsius);
		public static readonly VariableType GpuCoreClock = new VariableType("GPU Clock", "GpuCoreClock", UnitType.Mhz);
		public static readonly VariableType GpuMemoryClock = new VariableType("GPU Ram Clock", "GpuMemoryClock", UnitType.Mhz);
		public static readonly VariableType GpuTemperature = new VariableType("GPU temp", "GpuTemperature", UnitType.Celsius);
		public static readonly VariableType GpuLoad = new VariableType("GPU Usage", "GpuLoad", UnitType.Percentage);
		public static readonly VariableType VgaPowerConsumption = new VariableType("VGA Power Consumption", "VgaPowerConsumption", UnitType.Watts);
		public static readonly VariableType VgaVDDC = new VariableType("VGA VDDC", "VgaVDDC", UnitType.Volts);
		public static readonly VariableType VgaFanSpeedRPM = new VariableType("VGA Fan Speed RPM", "VgaFanSpeedRPM", UnitType.RevolutionsPerMinute);
		public static readonly VariableType VgaFanSpeedPercent = new VariableType("VGA Fan Speed %", "VgaFanSpeedPercent", UnitType.Percentage);
		public static readonly VariableType GpuShaderFrequency = new VariableType("GPU Shader Clock", "GpuShaderFrequency", UnitType.Mhz);
		/// <summary>
		/// Events and RunTimeSeconds use the two-argument constructor and so have UnitType.Unknown.
		/// </summary>
		public static readonly VariableType Events = new VariableType("Events", "Events");
		public static readonly VariableType RunTimeSeconds = new VariableType("Time", "RunTimeSeconds");
		 
		public static readonly VariableType FramesPerSecond = new VariableType("FPS", "FramesPerSecond", UnitType.FramesPerSecond);

		public readonly UnitType singleUnitType;
		public readonly string UiName;
		public readonly string Name;
		 
		/// <summary>
		/// Quantities without a fixed unit get UnitType.Unknown.
		/// </summary>
		private VariableType(string UiName, string Name)
		{
			this.UiName = UiName;
			this.Name = Name;
			this.singleUnitType = UnitType.Unknown;
			AllObjects.Add(this);
		}

		// VariableType belongs to single series. With this we know
		// how to interpret the series that contains this type
		private VariableType(string UiName, string Name, UnitType singleUnitType)
		{
			this.UiName = UiName;
			this.Name = Name;
			this.singleUnitType = singleUnitType;
			AllObjects.Add(this);
		}

		/// <summary>
		/// Comparison is exact and case-sensitive, and the first registered match wins: "GpuLoad"
		/// gives GpuLoad, while "gpuload" gives Unknown.
		/// </summary>
		static public VariableType FindByName(string name)
		{
			foreach (var varType in AllObjects)
				if (varType.Name == name)
					return varType;

			return Unknown;
		}

		/// <summary>
		/// Returning Name makes concatenated messages, such as the one in UiDataTypes.GetBy, show
		/// the key text.
		/// </summary>
		public override string ToString()
		{
			return this.Name;
		}

		public UnitType SingleUnitType
		{
			get
			{
				return singleUnitType;
			}
		}
	}
}

 

/*
 * A closed set of measurement units, each a static instance with a short display label in UiName
 * and a longer Name returned by ToString. The private constructor keeps the set fixed, and with no
 * Equals override, equality is by reference. Unlike DataSourceType, there is no lookup by name.
 */
namespace Minotec.BenchmarkUtility.Monitoring
{
	public class UnitType
	{
		public static readonly UnitType Unknown = new UnitType("Unknown", "");
		public static readonly UnitType Mhz = new UnitType("Mhz", "Mhz");
		/// <summary>
		/// The display label here is "Temp", not a unit symbol.
		/// </summary>
		public static readonly UnitType Celsius = new UnitType("Temp", "Celsius");
		 
		public static readonly UnitType FramesPerSecond = new UnitType("FPS", "FramesPerSecond");
		public static readonly UnitType Watts = new UnitType("W", "Watts");
		public static readonly UnitType Volts = new UnitType("V", "Volts");
		public static readonly UnitType Percentage = new UnitType("%", "Percentage");
		public static readonly UnitType Seconds = new UnitType("s", "Seconds");
		public static readonly UnitType RevolutionsPerMinute = new UnitType("RPM", "RevolutionsPerMinute");

		public readonly string UiName;
		public readonly string Name;

		private UnitType(string UiName, string Name)
		{
			this.UiName = UiName;
			this.Name = Name;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}

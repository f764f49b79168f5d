/*
 * Holds the two run mode names, "benchmark" and "battery_drain", as string constants.
 */
namespace Minotec.BenchmarkUtility
{
    // Benchmark run mode
    public class BenchmarkRunModeName
    {
        public const string Benchmark = "benchmark";
        public const string BatteryDrain = "battery_drain";
    }
}

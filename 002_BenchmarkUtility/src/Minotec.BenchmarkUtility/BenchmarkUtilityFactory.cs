/*
 * Static factory that hands out each benchmark service behind its interface, so callers depend
 * only on the interface types. Every method constructs and returns a fresh instance, with no
 * caching or shared state between calls.
 */
namespace Minotec.BenchmarkUtility
{

	public class BenchmarkUtilityFactory
	{

		/// <summary>
		/// Each call yields a separate BenchmarkRun, so runs created here share no state through
		/// this factory.
		/// </summary>
		public static IBenchmarkRun CreateBenchmarkRun()
		{
			return new BenchmarkRun();
		}

		/// <summary>
		/// The IWorkload returned is a WorkloadBrokerClient; changing the concrete type here
		/// changes it for every caller.
		/// </summary>
		public static IWorkload CreateWorkload()
		{
			return new WorkloadBrokerClient();
		}

		public static ISettingsParser CreateSettingsParser()
		{
			return new SettingsParser();
		}

		public static IWorkloadBrokerServer CreateWorkloadBrokerServer()
		{
			return new WorkloadBrokerServer();
		}

		public static IWorkloadBrokerSimulator CreateWorkloadBrokerSimulator()
		{
			return new WorkloadBrokerSimulator();
		}

		public static ITimer CreateTimer()
		{
			return new Timer();
		}

		public static IResultBuilder CreateResultBuilder()
		{
			return new ResultBuilder();
		}

		public static IWorkloadResultBuilder CreateWorkloadResultBuilder()
		{
			return new WorkloadResultBuilder();
		}

		public static IArchiveReader CreateArchiveReader()
		{
			return new ArchiveReader();
		}

		/// <summary>
		/// ISystemInfo is served by SystemInfo2, and changing that type here changes it for every
		/// caller.
		/// </summary>
		public static ISystemInfo CreateSystemInfo()
		{
			return new SystemInfo2();
		}

		public static IFileChecksumCalculator CreateFileChecksumCalculator()
		{
			return new FileChecksumCalculator();
		}

		public static IResultPackage CreateResultPackage()
		{
			return new ResultPackage();
		}

		public static IResultExporter CreateResultExporter()
		{
			return new ResultExporter();
		}

		public static IApplicationInfoBuilder CreateApplicationInfoBuilder()
		{
			return new ApplicationInfoBuilder();
		}

		public static IOnlineMessenger CreateOnlineMessenger()
		{
			return new OnlineMessenger();
		}

		public static IBenchmarkLog CreateBenchmarkLog()
		{
			return new BenchmarkLog();
		}
	}
}

/*
 * Abstract factory through which callers obtain the benchmark utility's collaborators: application
 * info, archive reading, logging, runs, checksums, online messaging, result building, export and
 * packaging, settings, system info, timers, workloads, and the workload broker server and
 * simulator. None of the methods takes arguments.
 */
namespace Minotec.BenchmarkUtility
{
    public interface IBenchmarkUtilityFactory
    {
        IApplicationInfoBuilder CreateApplicationInfoBuilder();
        IArchiveReader CreateArchiveReader();
        IBenchmarkLog CreateBenchmarkLog();
        IBenchmarkRun CreateBenchmarkRun();
        IFileChecksumCalculator CreateFileChecksumCalculator();
        IOnlineMessenger CreateOnlineMessenger();
        IResultBuilder CreateResultBuilder();
        IResultExporter CreateResultExporter();
        IResultPackage CreateResultPackage();
        ISettingsParser CreateSettingsParser();
        ISystemInfo CreateSystemInfo();
        ITimer CreateTimer();
        IWorkload CreateWorkload();
        IWorkloadBrokerServer CreateWorkloadBrokerServer();
        IWorkloadBrokerSimulator CreateWorkloadBrokerSimulator();
        IWorkloadResultBuilder CreateWorkloadResultBuilder();
    }
}

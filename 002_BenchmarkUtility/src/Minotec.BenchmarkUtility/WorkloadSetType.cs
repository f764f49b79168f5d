/*
 * Describes a workload set: UI texts and image, internal name, OpenCL detection flag, run-time
 * bounds, and RootType.
 */
namespace Minotec.BenchmarkUtility
{
    public interface WorkloadSetType
    {
        string UiName { get; }
        string UiRunTimeEstimate { get; }
        string Name { get; }
        bool IsOpenClDetect { get; }
        double MinRunTimeEstimate { get; }
        double MaxRunTimeEstimate { get; }
        string UiImage { get; }
        /// <summary>
        /// WorkloadTypeUtil looks workload lists up by this root, so a set and its root share one
        /// workload list.
        /// </summary>
        WorkloadSetType RootType { get; }
    }
}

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
        WorkloadSetType RootType { get; }
    }

    public interface WorkloadSetTypeOpenCl : WorkloadSetType
    {
        string OpenClDeviceId { get; }
        string OpenClRequiredVersion { get; }
    }
}

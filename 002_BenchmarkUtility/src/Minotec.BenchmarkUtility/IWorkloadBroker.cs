/*
 * Server and simulator both start a workload or its content; only the simulator also takes a
 * settings string.
 */
namespace Minotec.BenchmarkUtility
{
	public interface IWorkloadBrokerServer
	{
		void Start(IWorkload workload);
		void Start(IWorkloadContent workloadContent);
	}

	public interface IWorkloadBrokerSimulator
	{
		void Start(IWorkload workload, string settings);
		void Start(IWorkloadContent workloadContent, string settings);
	}
}

/*
 * Start and Stop bracket a span; Elapsed returns it as a long.
 */
namespace Minotec.BenchmarkUtility
{
	public interface ITimer
	{
		void Start();
		void Stop();
		long Elapsed();
		double GetDeviation();
	}
}

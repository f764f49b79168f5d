/*
 * Samples clock speeds on a background thread. Start launches the thread, BeginPolling and
 * EndPolling switch sampling on and off without ending it, and Stop or EmmergencyClear end it
 * through the stop event. While polling is on, each interval adds one row of CPU clock, GPU core
 * clock and GPU memory clock to the data manager, which stamps the row with the run time.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace Minotec.BenchmarkUtility.Monitoring
{
	/// <summary>
	/// Samples the CPU and GPU clocks of the system information on a thread of its own while polling is on.
	/// </summary>
	public class SystemInfoMonitoringPoller
	{
		private readonly ISystemInfo systemInfo;
		private readonly SamplingInfo samplingInfo;
		private readonly MonitoringDataManager dataManager;
		private readonly ManualResetEvent stopEvent = new ManualResetEvent(false);
		private Thread thread;
		private volatile bool polling;
		private volatile bool stopped;

		public SystemInfoMonitoringPoller(ISystemInfo systemInfo, SamplingInfo samplingInfo, MonitoringDataManager dataManager)
		{
			this.systemInfo = systemInfo;
			this.samplingInfo = samplingInfo;
			this.dataManager = dataManager;
		}

		public bool Stopped
		{
			get { return stopped; }
		}

		public void Start()
		{
			thread = new Thread(Poll);
			thread.IsBackground = true;
			thread.Start();
		}

		public void BeginPolling()
		{
			polling = true;
		}

		public void EndPolling()
		{
			polling = false;
		}

		/// <summary>
		/// Ends the thread and waits for it.
		/// </summary>
		public void Stop()
		{
			stopEvent.Set();
			// Start must have run first, as this joins that thread; Stopped turns true only after
			// the thread has exited.
			thread.Join();
			stopped = true;
		}

		/// <summary>
		/// Ends the thread without waiting for it.
		/// </summary>
		public void EmmergencyClear()
		{
			polling = false;
			// Stopped stays false here, since this does not wait for the thread to end.
			stopEvent.Set();
		}

		private void Poll()
		{
			// WaitOne returns false when the interval passes with no stop, so the loop ticks every
			// IntervalMs and ends as soon as the event is set.
			while (!stopEvent.WaitOne(samplingInfo.IntervalMs))
			{
				if (polling)
				{
					systemInfo.UpdateCPU();
					systemInfo.UpdateGPU();
					string gpuName = systemInfo.GetGPUName();

					Dictionary<SeriesKey, string> samples = new Dictionary<SeriesKey, string>();
					samples[new CpuCoreSeriesKey(samplingInfo, DataSourceType.RootCollector, VariableType.ProcessorCoreClockFrequency, 0, 0)] = Format(systemInfo.GetCPUMaxClock());
					samples[new GpuSeriesKey(samplingInfo, DataSourceType.RootCollector, VariableType.GpuCoreClock, gpuName)] = Format(systemInfo.GetGPUEngineClock());
					samples[new GpuSeriesKey(samplingInfo, DataSourceType.RootCollector, VariableType.GpuMemoryClock, gpuName)] = Format(systemInfo.GetGPUMemoryClock());
					dataManager.AddSamples(samples);
				}
			}
		}

		private static string Format(ulong clock)
		{
			return clock.ToString(CultureInfo.InvariantCulture);
		}
	}
}

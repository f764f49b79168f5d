/*
 * Turns benchmark run events into monitoring data and controls a system info poller over the run's
 * lifetime. BenchmarkRunEvent is the single entry point: BeginBenchmark creates and starts the
 * poller, BeginSetWork and EndSetWork switch its polling on and off, and EndBenchmark, Cancel or
 * Error stop it and drop the reference. Every event except the four log kinds is recorded through
 * the MonitoringDataManager. Once either clear method has run, all later events are ignored.
 */
using Minotec.BenchmarkUtility;
using Minotec.BenchmarkUtility.Monitoring;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Minotec.BenchmarkUtility
{
	public class BenchmarkRunMonitoring
	{
		private readonly ISystemInfo systemInfo;	
		private readonly SamplingInfo samplingInfo;
		private readonly MonitoringDataManager dataManager;

		private SystemInfoMonitoringPoller siPoller;
		/// <summary>
		/// Set by both clear methods. It is volatile so that each thread reads the latest value.
		/// </summary>
		private volatile bool cleared;

		/// <summary>
		/// Log and verbose log events are kept out of the monitoring data.
		/// </summary>
		private List<BenchmarkRunEventArgs.Type> nonHandledMonitoringEvents = new List<BenchmarkRunEventArgs.Type> { 
			BenchmarkRunEventArgs.Type.BenchmarkRunLog, 
			BenchmarkRunEventArgs.Type.BenchmarkRunVerboseLog,
			BenchmarkRunEventArgs.Type.WorkloadLog,
			BenchmarkRunEventArgs.Type.WorkloadVerboseLog
		};

		public BenchmarkRunMonitoring(MonitoringData data, ISystemInfo systemInfo, int intervalMs)
		{
			this.dataManager = new MonitoringDataManager(data);
			this.systemInfo = systemInfo;
			this.samplingInfo = new SamplingInfo(SamplingInfoTypeEnum.SLEEP, intervalMs);
		}

		/// <summary>
		/// Unlike Clear, this does not require the run to have ended first. It tears down the
		/// poller through its own emergency path and drops the reference.
		/// </summary>
		internal void EmmergencyClear()
		{
			this.cleared = true;
			if (siPoller != null)
			{
				siPoller.EmmergencyClear();
				siPoller = null;
			}
		}

		/// <summary>
		/// Throws while a poller exists and has not stopped. The poller reference is nulled on
		/// EndBenchmark, Cancel or Error, so after any of those, Clear passes.
		/// </summary>
		public void Clear() 
		{
			// Clear only after that the benchmark run has stopped
			if (siPoller != null && siPoller.Stopped == false)
			{
				throw new InvalidOperationException("BenchmarkRunEventArgs.Type EndBenchmark was not received before call to Clear.");
			}
			cleared = true;
		}

		public void BenchmarkRunEvent(object sender, BenchmarkRunEventArgs args)
		{
            if (this.cleared)
            {
                return;
            }

			// EndSetWork
			if (args.m_Type == BenchmarkRunEventArgs.Type.EndSetWork)
			{
				if (siPoller != null)
				{
					// Stop polling after set has ended
					siPoller.EndPolling();
				}
			}

			// EndMainTest
			if (args.m_Type == BenchmarkRunEventArgs.Type.EndBenchmark || args.m_Type == BenchmarkRunEventArgs.Type.Cancel || args.m_Type == BenchmarkRunEventArgs.Type.Error)
			{
				if(siPoller != null)
				{
					// Nulling the reference lets Clear succeed, and lets a later BeginBenchmark
					// create a fresh poller instead of throwing.
					siPoller.Stop();
					siPoller = null;
				}
			}

			// Deliver this event to monitoring,
			// but not the log/verbose log events
			if (nonHandledMonitoringEvents.Contains(args.m_Type) == false)
			{
				// The event is recorded after the stop steps and before the start steps. As a
				// result, an end event is stored after polling stops, and a BeginBenchmark is
				// stored before the poller starts.
				dataManager.AddEvent(new Monitoring.Event(args));
			}
           
			// BeginMainTest
			if (args.m_Type == BenchmarkRunEventArgs.Type.BeginBenchmark)
			{
				if(siPoller != null)
				{
					// This throws for a second BeginBenchmark while a poller is live, after the
					// event has already been recorded above.
					throw new InvalidOperationException("BeginBenchmark already received");
				}

				// With a null systemInfo no poller is made, so the set-work events leave polling
				// untouched.
				if (systemInfo != null)
				{
					siPoller = new SystemInfoMonitoringPoller(systemInfo, samplingInfo, dataManager);
					siPoller.Start();
				}
			}

			// BeginSetWork
			if (args.m_Type == BenchmarkRunEventArgs.Type.BeginSetWork)
			{
				if (siPoller != null)
				{
					// Start polling for work limits.
					siPoller.BeginPolling();
				}
			}
		}
	}
}

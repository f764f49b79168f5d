using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace Minotec.BenchmarkUtility.Monitoring
{
	/// <summary>
	/// Adds sample rows to monitoring data in order, each with its run time in seconds since the manager was created.
	/// Rows may be added from several threads.
	/// </summary>
	public class MonitoringDataManager
	{
		private readonly MonitoringData data;
		private readonly Stopwatch runTime = Stopwatch.StartNew();
		private int sampleCount;

		public MonitoringDataManager(MonitoringData data)
		{
			this.data = data;
		}

		public void AddEvent(Event monitoringEvent)
		{
			AddSamples(new Dictionary<SeriesKey, string> { { EventSeriesKey.Instance, monitoringEvent.ToString() } });
		}

		public void AddSamples(IDictionary<SeriesKey, string> samples)
		{
			// Taking the index and storing the whole row under one lock keeps rows from different
			// threads from sharing or interleaving an index. Any other code that locks data is
			// serialized with this.
			lock (data)
			{
				int sampleIndex = sampleCount++;
				// Seconds with three decimals, e.g. 1.5 s elapsed gives "1.500".
				data.AddSample(sampleIndex, RunTimeSeriesKey.Instance, runTime.Elapsed.TotalSeconds.ToString("F3", CultureInfo.InvariantCulture));
				foreach (KeyValuePair<SeriesKey, string> sample in samples)
				{
					data.AddSample(sampleIndex, sample.Key, sample.Value);
				}
			}
		}
	}
}

/*
 * Holds all monitoring series of a run, keyed by series key, and stores each sample at an explicit
 * index, padding gaps with null.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Minotec.BenchmarkUtility.Monitoring
{
	[Serializable]
	public class MonitoringData
	{
		public Dictionary<SeriesKey, Series> Series = new Dictionary<SeriesKey, Series>();

		/// <summary>
		/// Creates the series on first use, pads with null up to sampleIndex and refuses to
		/// overwrite a non-null slot. Example: with 2 samples stored, index 5 appends nulls at 2 to
		/// 5 and then sets slot 5; adding index 5 again throws.
		/// </summary>
		public void AddSample(int sampleIndex, SeriesKey seriesKey, string sample)
		{
			if (Series.ContainsKey(seriesKey) == false)
				Series[seriesKey] = new BenchmarkUtility.Monitoring.Series(seriesKey);
			if (Series[seriesKey].Samples.Count > sampleIndex && Series[seriesKey].Samples[sampleIndex] != null)
			{
				throw new ArgumentException("Sample already stored " + seriesKey.Name + " " + sampleIndex);
			}
			List<string> dataPoints = Series[seriesKey].Samples;
			for (int i = dataPoints.Count; i <= sampleIndex; i++)
			{
				dataPoints.Add(null);
			}
			dataPoints[sampleIndex] = sample;
		}

		/// <summary>
		/// Enumerable.Max throws InvalidOperationException when there are no series.
		/// </summary>
		public int SampleCount
		{
			get
			{
				// Maximum value should be more or less same for all series
				return Series.Values.Max(series => series.Samples.Count);
			}
		}
	}
}

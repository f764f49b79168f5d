/*
 * A single monitoring series: its key plus the raw sample strings in index order, where null marks
 * an index with no sample. The properties delegate to the key, and the getters return null rather
 * than throwing for indices past the end.
 */
using System;
using System.Collections.Generic;

namespace Minotec.BenchmarkUtility.Monitoring
{
	[Serializable]
	public class Series
	{
		 
		public readonly SeriesKey Key;
		public readonly List<string> Samples = new List<string>(4096); // Hold also null values

		public Series(SeriesKey key)
		{
			this.Key = key;
		}

		public string GetValue(int sampleIndex)
		{
			// Indices past the end yield null, but a negative index still reaches the list indexer
			// and throws.
			if (Samples.Count > sampleIndex)
				return Samples[sampleIndex];
			else
				return null;
		}

		public double? GetDoubleValue(int sampleIndex)
		{
			string sample = GetValue(sampleIndex);
			// Null and empty strings both count as missing. Other text is parsed with the
			// invariant culture, so "3400.5" parses regardless of locale, and non-numeric text
			// throws FormatException.
			if (sample != null && sample.Length > 0)
				return double.Parse(sample, System.Globalization.CultureInfo.InvariantCulture);
			else
				return null;
		}

		public SamplingInfo SamplingInfo
		{
			get
			{
				return this.Key.SamplingInfo;
			}
		}

		public UnitType SeriesUnit
		{
			get
			{
				 
				return this.Key.SeriesUnit;
			}
		}

		 
		public string Name
		{
			get
			{
				return this.Key.Name;
			}
		}

		 
		public VariableType VariableType
		{
			get
			{
				return this.Key.VariableType;
			}
		}



		public int Count { get { return Samples.Count; } }

		 

	}
}

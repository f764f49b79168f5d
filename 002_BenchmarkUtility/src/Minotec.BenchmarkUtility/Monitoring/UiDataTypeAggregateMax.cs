/*
 * A UiDataType that merges several series of one source variable type into one value per sample
 * index by taking the largest, such as the highest core clock across all cores.
 * SelectSuitableSourceSeries picks the series, and GetDoubleSample is then called per index with
 * that same list. The struct holds only the unit, the output variable type and the source variable
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Minotec.BenchmarkUtility.Monitoring
{
	/** 
	 * Gets multiple variable types (still of same sample type) and returns a series of the variable types with the max values
	 **/

	public struct UiDataTypeAggregateMax : UiDataType
	{
		private readonly UnitType unitType;
		private readonly VariableType variableType;
		private readonly VariableType sourceVariableType;

		 
		/// <summary>
		/// varType is what this type reports itself as; sourceVariableType is what it looks for in
		/// the stored series.
		/// </summary>
		public UiDataTypeAggregateMax(UnitType unitType, VariableType varType, VariableType sourceVariableType)
		{
			
			this.unitType = unitType;
			this.sourceVariableType = sourceVariableType;
			this.variableType = varType;
		}

		public List<Series> SelectSuitableSourceSeries(Dictionary<SeriesKey, Series> seriesMap)
		{
			// A lambda inside a struct cannot capture this, so the struct is copied to a local for
			// the Where predicate.
			UiDataTypeAggregateMax self = this;
			List<Series> seriesList = seriesMap.Values.Where(series => series.Key.VariableType == self.sourceVariableType).ToList<Series>();
			// Series that were sampled differently are refused, because GetDoubleSample compares
			// values that share an index.
			EnsureSingleSamplingInfo(seriesList);
			return seriesList;
		}

		/// <summary>
		/// Missing samples are skipped, and all missing gives null. Example: 3400, null, 3600 gives
		/// 3600.
		/// </summary>
		public double? GetDoubleSample(int sampleIndex, List<Series> seriesList)
		{
			double? max = null;
			foreach (var item in seriesList)
			{
				double? sample = item.GetDoubleValue(sampleIndex);
				if (sample != null && (max == null || max < sample))
					max = sample;
			}
			return max;
		}

		private static void EnsureSingleSamplingInfo(List<Series> seriesList)
		{
			// An empty list passes without error; SelectSuitableSourceSeries then returns it
			// empty, and UiDataBuilder stops.
			if (seriesList.Count == 0)
				return;
			List<IGrouping<SamplingInfo, SamplingInfo>> grouppedByInfo = seriesList.GroupBy(series => series.SamplingInfo, series => series.SamplingInfo).Select(samplingInfo => samplingInfo).ToList();
			if (grouppedByInfo.Count > 1)
				throw new ArgumentException("Can't handle multiple different sampling infos " + grouppedByInfo.Count);
			if (grouppedByInfo.Count == 0)
				throw new ArgumentException("No samplingInfos found");

		}
		public string Name {
			get
			{
				return variableType.Name;
			}
		}

		public UnitType UnitType
		{
			get
			{
				return unitType;
			}
		}

		public VariableType VariableType
		{
			get
			{
				return variableType;
			}
		}

		/// <summary>
		/// Returns a new UNKNOWN sampling info on every call rather than one taken from the source
		/// series.
		/// </summary>
		public SamplingInfo SamplingInfo
		{
			get
			{
				return new SamplingInfo(SamplingInfoTypeEnum.UNKNOWN);
			}
		}
	}
}

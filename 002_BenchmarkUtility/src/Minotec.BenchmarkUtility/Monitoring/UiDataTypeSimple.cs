using System;
using System.Collections.Generic;
using System.Linq;

namespace Minotec.BenchmarkUtility.Monitoring {
/// <summary>
/// User interface data type that relies on variable types and units provided by
/// the underlying data. The downside of this type is that the user interface
/// programmer must know those variable types and units from outside this
/// class.
/// </summary>
public struct UiDataTypeSimple : UiDataType {

    private UnitType seriesUnit;
    private VariableType variableType;

    public UiDataTypeSimple(UnitType seriesUnit, VariableType variableType) {
        this.seriesUnit = seriesUnit;
        this.variableType = variableType;
    }

    /// <summary>
    /// Matches on both variable type and unit. A series with the right variable but another unit is
    /// ignored.
    /// </summary>
    public List<Series> SelectSuitableSourceSeries(Dictionary<SeriesKey, Series> seriesMap) {
        UiDataTypeSimple self = this;
        List<Series> candidates = (from series in seriesMap.Values
                                   where series.VariableType == self.variableType
                                   && series.SeriesUnit == self.seriesUnit
                                   select series).ToList();
        // Zero matches are returned as an empty list. Only ambiguity throws here.
        if (candidates.Count > 1) {
            throw new ArgumentException(
                "More than one series matching " + seriesUnit + " and " + variableType);
        }
        return candidates;
    }

    /// <summary>
    /// Exactly one series is required. Both an empty list and several series throw.
    /// </summary>
    public double? GetDoubleSample(int sampleIndex, List<Series> seriesList) {
        if (seriesList.Count != 1) {
            throw new ArgumentException("Can only handle single series");
        }
        Series series = seriesList[0];
        return series.GetDoubleValue(sampleIndex);
    }

    public UnitType UnitType {
        get { return seriesUnit; }
    }

    public VariableType VariableType {
        get { return variableType; }
    }

}

}

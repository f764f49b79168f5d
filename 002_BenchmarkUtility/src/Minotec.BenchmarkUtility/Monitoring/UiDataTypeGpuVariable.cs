/*
 * UI data type that picks, by variable type alone, the single series in a series map that carries
 * that variable, and reads numeric samples from it. Its unit is taken from the variable type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Minotec.BenchmarkUtility.Monitoring {
/// <summary>
/// Variable type that fetches only variables from the GPU.
/// </summary>
public struct UiDataTypeGpuVariable : UiDataType {

    private VariableType variableType;
    public UiDataTypeGpuVariable(VariableType variableType) {
        this.variableType = variableType;
    }

    public List<Series> SelectSuitableSourceSeries(Dictionary<SeriesKey, Series> seriesMap) {
        // Copied into a local because query lambdas inside a struct cannot capture this.
        UiDataTypeGpuVariable self = this;
        List<Series> candidates = (from series in seriesMap.Values
                where series.VariableType == self.variableType
                select series).ToList();
        // No match returns an empty list, and GetDoubleSample then throws on it, since it accepts
        // exactly one series.
        if (candidates.Count > 1) {
            throw new ArgumentException(
                "More than one series matching " + variableType);
        }
        return candidates;
    }

    public double? GetDoubleSample(int sampleIndex, List<Series> seriesList) {
        if (seriesList.Count != 1) {
            throw new ArgumentException("Can only handle single series");
        }
        Series series = seriesList[0];
        return series.GetDoubleValue(sampleIndex);
    }

    public UnitType UnitType {
        get { return variableType.SingleUnitType; }
    }

    public VariableType VariableType {
        get { return variableType; }
    }
}

}

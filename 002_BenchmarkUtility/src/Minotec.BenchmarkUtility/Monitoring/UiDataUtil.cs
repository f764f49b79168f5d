/*
 * Finds which UI data types have at least one value in the given monitoring data. It runs a
 * UiDataBuilder for each candidate and reports back through the callback as soon as a non-null
 * sample appears.
 */
using System.Collections.Generic;
using System.Linq;

namespace Minotec.BenchmarkUtility.Monitoring {
public class UiDataUtil {

    /// <summary>
    /// Gives all the UI data types that contain data in a given measurement data.
    /// </summary>
    public static List<UiDataType> GetDataTypesWithData(MonitoringData data,
        UiDataParameters parameters) {

        return UiDataTypes.All
            .Where(uiDataType => {
                bool dataFound = false;
                // The caller's parameters object is changed: after the call, its UiDataType holds
                // the last entry of UiDataTypes.All.
                parameters.UiDataType = uiDataType;
                new UiDataBuilder(parameters, data).Build(
                    (UiDataBuilder builder, int sampleIndex, double timeSeconds, double? sampleValue)
                        => {
                    if (sampleValue != null) {
                        dataFound = true;
                    }
                    // Returns false as the continue flag once a value has been found.
                    return !dataFound;
                });
                return dataFound;
            })
            .ToList();
    }

}

}

/*
 * Identifies a CPU monitoring series by data source, variable type and sampling info, and builds
 * the text name the series is stored under. VariableTypes lists the variable types this key is
 * meant for, and CPU power consumption is the only one.
 */
using System.Collections.Generic;

namespace Minotec.BenchmarkUtility.Monitoring {
public struct CpuSeriesKey : SeriesKey {
    private readonly DataSourceType dsType;
    private readonly VariableType varType;
    private readonly SamplingInfo samplingInfo;

    public static ICollection<VariableType> VariableTypes =
        new List<VariableType> {
            VariableType.CpuPowerConsumption
        }.AsReadOnly();

    public CpuSeriesKey(SamplingInfo samplingInfo, DataSourceType dsType, VariableType varType) {
        this.dsType = dsType;
        this.varType = varType;
        this.samplingInfo = samplingInfo;
    }

    public string Name {
        // Example: source name S, variable name V and sampling text T give "S/V:T". Unlike GPU
        // keys, the name has no device segment.
        get { return dsType.Name + "/" + varType.Name + ":" + samplingInfo.ToString(); }
    }

    public UnitType SeriesUnit {
        get { return VariableType.SingleUnitType; }
    }

    public VariableType VariableType {
        get { return varType; }
    }

    public SamplingInfo SamplingInfo {
        get { return samplingInfo; }
    }

    public DataSourceType DataSourceType {
        get { return dsType; }
    }

}

}

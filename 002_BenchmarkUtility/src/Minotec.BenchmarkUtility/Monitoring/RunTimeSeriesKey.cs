/*
 * Singleton key for the benchmark run-time series, measured in seconds. Its name is built from the
 * benchmark data source, the run-time variable and event sampling info. UiDataSampleFilter reads
 * every sample time from the series stored under Instance.
 */
namespace Minotec.BenchmarkUtility.Monitoring {
public class RunTimeSeriesKey : SeriesKey {

    #region Singleton instance.

    public static readonly RunTimeSeriesKey Instance = new RunTimeSeriesKey();

    #endregion // Singleton instance

    public string Name {
        get { return NameWithoutSamplingInfo + ":" + SamplingInfo.ToString(); }
    }

    public UnitType SeriesUnit {
        get { return UnitType.Seconds; }
    }

    /// <summary>
    /// The constructor is private, so Instance is the only object. Equality is by reference, so a
    /// dictionary lookup finds the series only if it was stored under Instance, and parsing the
    /// name must return Instance.
    /// </summary>
    private RunTimeSeriesKey() {}

    #region Interface members implementation

    public SamplingInfo SamplingInfo {
        get { return new SamplingInfo(SamplingInfoTypeEnum.EVENT); }
     }

    public string NameWithoutSamplingInfo {
        get {
            return DataSourceType.Name + "/" + VariableType.Name;
        }
    }

    public VariableType VariableType {
        get { return VariableType.RunTimeSeconds; }
    }

    public DataSourceType DataSourceType {
        get { return DataSourceType.Benchmark; }
    }

    #endregion // interface members implementation

}

}

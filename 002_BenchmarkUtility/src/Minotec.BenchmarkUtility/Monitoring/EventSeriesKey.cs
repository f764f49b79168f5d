/*
 * Singleton key for the benchmark event series, whose values are event comment strings. Its name
 * joins the benchmark data source name, the events variable name and event sampling info, and its
 * unit is unknown.
 */
namespace Minotec.BenchmarkUtility.Monitoring {
public class EventSeriesKey : SeriesKey {

    #region Singleton instance.

    public static readonly EventSeriesKey Instance = new EventSeriesKey();

    #endregion // Singleton instance

    public string Name {
        get { return NameWithoutSamplingInfo + ":" + SamplingInfo.ToString(); }
    }

    public UnitType SeriesUnit {
        get { return UnitType.Unknown; }
    }

    /// <summary>
    /// The constructor is private, so Instance is the only object. Since no Equals override exists,
    /// equality is by reference, and parsing the name must return Instance to pass CsvWriter's
    /// round-trip check.
    /// </summary>
    private EventSeriesKey() {}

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
        get { return VariableType.Events; }
    }

    public DataSourceType DataSourceType {
        get { return DataSourceType.Benchmark; }
    }

    #endregion // interface members implementation

}

}

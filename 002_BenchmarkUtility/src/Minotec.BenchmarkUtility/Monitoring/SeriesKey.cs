namespace Minotec.BenchmarkUtility.Monitoring
{
    public enum SamplingInfoTypeEnum
    {
        /// <summary>
        /// As the zero value, UNKNOWN is what an unassigned field of this enum holds.
        /// </summary>
        UNKNOWN = 0,
        INTERVAL = 1,
        SLEEP = 2,
        EVENT = 3,
    }

    /// <summary>
    /// Used as a Dictionary key in SelectSuitableSourceSeries, so implementations need consistent
    /// Equals and GetHashCode.
    /// </summary>
    public interface SeriesKey
    {
        // The name of the series corresponds roughly to hardware or other component being monitored.
        string Name { get; }

        UnitType SeriesUnit { get; }
        VariableType VariableType { get; }
        SamplingInfo SamplingInfo { get; }
        DataSourceType DataSourceType { get; }
    }

    public interface UiDataType
    {
        // The unit type that this object sees (i.e FPS or MB).
        UnitType UnitType { get; }

        // The variable type that this thing is looking at.
        VariableType VariableType { get; }

        // Selects the most suitable data source series from a series key to data relation.
        System.Collections.Generic.List<Series> SelectSuitableSourceSeries(System.Collections.Generic.Dictionary<SeriesKey, Series> series);

        // Get the double value at an index in the selected series.
        double? GetDoubleSample(int sampleIndex, System.Collections.Generic.List<Series> seriesList);
    }
}

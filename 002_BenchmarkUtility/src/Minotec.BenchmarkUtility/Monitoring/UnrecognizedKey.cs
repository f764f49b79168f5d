/*
 * Fallback series key that holds a raw key string plus sampling info. It reports an unknown unit,
 * an unknown variable type and an unknown data source, so lookups by those fields treat its series
 * as unknown.
 */
namespace Minotec.BenchmarkUtility.Monitoring {
    /// <summary>
    /// Empty key that is used when no other key matches.
    /// </summary>
    public struct UnrecognizedKey : SeriesKey {

        private readonly string key;
        private readonly SamplingInfo samplingInfo;

        public UnrecognizedKey(SamplingInfo samplingInfo, string key) {
            this.key = key;
            this.samplingInfo = samplingInfo;
        }

        public string Name {
            // Example: key k with sampling text T gives "k:T". The raw key keeps any separators it
            // already contained.
            get { return key + ":" + samplingInfo.ToString(); }
        }

        public UnitType SeriesUnit {
            get { return UnitType.Unknown; }
        }

        public VariableType VariableType {
            get { return VariableType.Unknown; }
        }

        public DataSourceType DataSourceType {
            get { return DataSourceType.Unknown; }
        }

        public SamplingInfo SamplingInfo {
            get { return samplingInfo; }
        }
    }
}

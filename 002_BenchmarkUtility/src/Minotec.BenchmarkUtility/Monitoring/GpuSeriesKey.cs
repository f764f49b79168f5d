/*
 * Identifies a GPU monitoring series by data source, variable type, a GPU identification string
 * and sampling info. The identification string gives several GPUs that report the same variable
 * separate series. VariableTypes lists the ten variable types this key applies to: clocks,
 * temperature, power, VDDC, fan speed, load, frame rate and shader frequency.
 */
namespace Minotec.BenchmarkUtility.Monitoring
{
    public struct GpuSeriesKey : SeriesKey
    {
        public static System.Collections.Generic.ICollection<VariableType> VariableTypes = new System.Collections.Generic.List<VariableType> {
            VariableType.GpuCoreClock, 
            VariableType.GpuMemoryClock, 
            VariableType.GpuTemperature, 
            VariableType.VgaPowerConsumption, 
            VariableType.VgaVDDC, 
            VariableType.VgaFanSpeedRPM, 
            VariableType.VgaFanSpeedPercent,
            VariableType.GpuLoad,
            VariableType.FramesPerSecond,
            VariableType.GpuShaderFrequency}.AsReadOnly();

        private readonly DataSourceType dsType;
        private readonly VariableType varType;
        private readonly string gpuIdentificationString;
        private readonly SamplingInfo samplingInfo;

        public GpuSeriesKey(SamplingInfo samplingInfo, DataSourceType dsType, 
            VariableType varType, string gpuIdentificationString) {
            this.dsType = dsType;
            this.varType = varType;
            this.gpuIdentificationString = gpuIdentificationString;
            this.samplingInfo = samplingInfo;
        }       
    
        public string Name {
            get {                      
                // Example: source S, variable V, GPU id G and sampling text T give "S/V/G:T". A
                // null id adds an empty segment, which gives "S/V/:T".
                return dsType.Name + "/" + varType.Name + "/" + gpuIdentificationString
                    + ":" + samplingInfo.ToString();
            }
        }

        public UnitType SeriesUnit {
            // The unit comes from the variable type alone, so keys for the same variable share a
            // unit whatever the GPU.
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

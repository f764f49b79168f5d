namespace Minotec.BenchmarkUtility
{
    public interface IBatteryStatus
    {
        /// <summary>
        /// Updates the battery status from the operating system.
        /// </summary>
        /// <returns>True if an update was done. False if update failed for any reason.</returns>
        bool Update();
 
        bool Readable { get; }
        bool Discharging { get; }
        /// <summary>
        /// Same remaining charge exposed as float and as int for either caller type.
        /// </summary>
        float EstimatedRealChargeRemaining { get; }
        int EstimatedIntChargeRemaining { get; }
        int EstimatedMinutesRemaining { get; }
    }
}

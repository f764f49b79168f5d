/*
 * Describes one battery reading: text fields for status, chemistry and identity, integer capacity,
 * voltage, charge and run-time figures, an IsValid flag, and Update, which returns a bool.
 */
namespace Minotec.BenchmarkUtility
{
    public interface IBatteryInfo
    {
        bool Update();

        string Availability { get; }
        string BatteryStatus { get; }
        string Caption { get; }
        string Chemistry { get; }
        string Description { get; }
        int DesignCapacity { get; }
        int DesignVoltage { get; }
        int EstimatedChargeRemaining { get; }
        int EstimatedRunTime { get; }
        bool IsValid { get; }
        string PNPDeviceID { get; }
        string Status { get; }
    }
}

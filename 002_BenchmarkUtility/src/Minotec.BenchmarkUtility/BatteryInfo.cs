using System;
using System.Linq;
using System.Management;

namespace Minotec.BenchmarkUtility {
/// <summary>
/// Snapshot of the single Win32_Battery WMI object. With no battery, or a failed query, strings
/// stay null, numbers stay -1 and IsValid stays false.
/// </summary>
public class BatteryInfo : IBatteryInfo {

    #region Public constructor

    /// <summary>
    /// Attempts to interrogate the computer for power status information.
    /// </summary>
    public BatteryInfo() {
        // Every exception is swallowed, so a machine without WMI access still gets an instance.
        try {
            ManagementObject battery = QueryBattery();
            if (battery != null) {
                CopyInitialStatus(battery);
            }
        } catch (Exception) {}
    }

    #endregion // public constructor

    #region Public getters

    // Informational properties:

    /// <summary>
    /// If this instance represents an updated battery status, e.g. the second time data was
    /// retrieved after a delay, then this returns true if this data corresponds to the same
    /// battery as the original data, i.e. true if comparison showed no evidence that we're
    /// looking at a different battery now.  If this is the first time data was collected, then
    /// this always returns true.
    /// </summary>
    public bool IsValid { get { return m_IsValid; } }

    /// <summary>
    /// General availability status (a string representing a short integer).
    /// </summary>
    public string Availability { get { return m_Availability; } }

    /// <summary>
    /// State of the battery, mapped to a descriptive string.
    /// </summary>
    public string BatteryStatus { get { return m_BatteryStatus; } }

    /// <summary>
    /// For hardware and other device-specific status, this is a short textual description of the
    /// power management device.  For applications, this is one of two status strings that indicates
    /// whether the application is supporting, rejecting or ignoring (in the case of opaque power
    /// management) power management requests.  Example: "Battery" (NB: This is prepopulated to the
    /// empty string or the description string if the description string is non-empty.)
    /// </summary>
    public string Caption { get { return m_Caption; } }

    /// <summary>
    /// Chemistry code, mapped to a descriptive string.
    /// </summary>
    public string Chemistry { get { return m_Chemistry; } }

    /// <summary>
    /// For hardware and other device-specific status, this is a short textual description of the
    /// device.  For applications, contains either details about opaque power management supported
    /// by the application, or a description of why the application is rejecting our power
    /// management requests.  Example: "Lithium Ion" (NB: This is prepopulated with the contents of
    /// the Win32_PNPEntity.Caption attribute.)
    /// </summary>
    public string Description { get { return m_Description; } }

    /// <summary>
    /// Design capacity of battery in mWh, or -1 if the value is not known.
    /// </summary>
    public int DesignCapacity { get { return m_DesignCapacity; } }

    /// <summary>
    /// Design voltage of battery in mV, or -1 if the value is not known.
    /// </summary>
    public int DesignVoltage { get { return m_DesignVoltage; } }

    /// <summary>
    /// Percentage of full charge remaining, between 0 and 100 (inclusive), or -1 if the value is
    /// not known. The value is conditioned to exclude end values indicative of an almost empty
    /// battery.
    /// </summary>
    public int EstimatedChargeRemaining { get { return m_EstimatedChargeRemaining; } }

    /// <summary>
    /// Estimated remaining battery life in minutes, based on the current drain rate.  This is
    /// only a rough projection.
    /// </summary>
    public int EstimatedRunTime { get { return m_EstimatedRunTime; } }

    /// <summary>
    /// Pnp device serial ID.
    ///
    /// WARNING: It's unclear (to me) under what circumstances the Win32_Battery.PnPDeviceID
    /// attribute is set; it may be possible only if a driver provides it.
    /// </summary>
    public string PNPDeviceID { get { return m_PNPDeviceID; } }

    /// <summary>
    /// Long-term status.  For hardware and other devices, this value is the short textual
    /// description of the hardware entity's health.  For applications, this value is the
    /// status of the application's power management support (OK means supported, Unknown
    /// means ignored, Degraded means rejected).
    /// </summary>
    public string Status { get { return m_Status; } }

    // Computed properties:

    /// <summary>
    /// True if the battery is providing power energy, false if not.  Battery status values 1, 4,
    /// and 5 indicate that the battery is discharging.  The values run from 1 through 11.
    /// </summary>
    public bool BatteryIsDischarging { get { return m_BatteryIsDischarging; } }

    /// <summary>
    /// True if the battery is charging or if the battery is fully charged.  If the battery
    /// discharges to the point when it is no longer usable, and is then plugged into AC, then
    /// there will be a watered-down "charging" event immediately followed by actual charging.
    /// </summary>
    public bool BatteryIsOnAC { get { return m_BatteryIsOnAC; } }

    #endregion // public getters

    #region private implementation

    // Informational properties:

    private string m_Availability, m_BatteryStatus, m_Caption, m_Chemistry, m_Description;
    private string m_DeviceID, m_PNPDeviceID, m_Status;
    private bool m_IsValid = false;

    /// <summary>
    /// -1 means unknown, the same value AttributeToInt returns for a missing attribute.
    /// </summary>
    private int m_DesignCapacity = -1, m_DesignVoltage = -1;
    private int m_EstimatedChargeRemaining = -1, m_EstimatedRunTime = -1;

    // Computed properties:

    private bool m_BatteryIsOnAC = false;
    private bool m_BatteryIsDischarging = false;

    #endregion // private implementation

    #region public and interface methods for updating;

    /// <summary>
    /// Try to get up-to-date information about the Win32_Battery object.
    /// </summary>
    /// <returns>True iff the newly-queried info appears to be about the same battery; false if
    /// the queried info is about some other battery or no battery.</returns>
    public bool Update() {
        try {
            ManagementObject battery = QueryBattery();
            // No battery returns false and leaves IsValid and every field unchanged.
            if (battery == null) return false;
            // On an identity mismatch nothing is overwritten and IsValid becomes false.
            m_IsValid = CopyUpdatedStatus(battery);
        } catch (Exception) {
            // Any failure, including int.Parse on odd attribute text, marks the data invalid.
            m_IsValid = false;
        }
        return m_IsValid;
    }

    private ManagementObject QueryBattery() {
        ConnectionOptions options = new ConnectionOptions();
        ManagementScope ms = new ManagementScope(@"\\localhost", options);
        ObjectQuery objectQuery = new ObjectQuery("SELECT * FROM Win32_Battery");
        using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(ms, objectQuery))
        using (ManagementObjectCollection objects = searcher.Get()) {
            if (objects.Count != 1) {
                /*
                 The query should return zero answers if there is no battery, and may return
                 more than one answer if there are multiple batteries.  Multi-battery computers
                 have not been encountered so far, so we assume here that if we see one it is
                 the result of some sort of benchmark runtime error, and we don't want to
                 record any battery status.
                 */
                return null;
            }
            foreach (ManagementObject battery in objects) {
                // Just return the first object (there is only one).
                return battery;
            }
        }
        // Reached only if the collection reported one item but enumerated none.
        return null;
    }

    private void CopyInitialStatus(ManagementObject battery) {
        m_Availability                 = AttributeToString(battery["Availability"]);
        m_BatteryStatus                = BatteryStatusToString(battery["BatteryStatus"]);
        m_Caption                      = AttributeToString(battery["Caption"]);
        m_Chemistry                    = ChemistryToString(battery["Chemistry"]);
        m_Description                  = AttributeToString(battery["Description"]);
        m_DesignCapacity               = AttributeToInt(battery["DesignCapacity"]);
        m_DesignVoltage                = AttributeToInt(battery["DesignVoltage"]);
        m_DeviceID                     = AttributeToString(battery["DeviceID"]);
        m_EstimatedChargeRemaining     = AttributeToInt(battery["EstimatedChargeRemaining"]);
        m_EstimatedRunTime             = AttributeToInt(battery["EstimatedRunTime"]);
        m_PNPDeviceID                  = AttributeToString(battery["PNPDeviceID"]);
        m_Status                       = AttributeToString(battery["Status"]);
        // The derived flags come from the same raw status code that BatteryStatus maps.
        InterpretPowerStatus(battery["BatteryStatus"]);
        m_IsValid = true;
    }

    /// <summary>
    /// Identity is judged by Caption, Chemistry, Description and PNPDeviceID. DeviceID plays no
    /// part.
    /// </summary>
    private bool CopyUpdatedStatus(ManagementObject battery) {

        // Make sure the battery is the same.

        string Caption = AttributeToString(battery["Caption"]);
        string Chemistry = ChemistryToString(battery["Chemistry"]);
        string Description = AttributeToString(battery["Description"]);
        string PNPDeviceID = AttributeToString(battery["PNPDeviceID"]);

        // A missing attribute is "?" both times, so an absent PNPDeviceID never causes a mismatch
        // by itself.
        if (m_Caption != Caption || m_Chemistry != Chemistry
            || m_Description != Description || m_PNPDeviceID != PNPDeviceID) {
            return false;
        }

        m_Caption       = Caption;
        m_Chemistry     = Chemistry;
        m_Description   = Description;
        m_PNPDeviceID   = PNPDeviceID;

        // Design capacity and voltage are fixed values and are not read again.
        m_Availability              = AttributeToString(battery["Availability"]);
        m_BatteryStatus             = BatteryStatusToString(battery["BatteryStatus"]);
        m_DeviceID                  = AttributeToString(battery["DeviceID"]);
        m_EstimatedChargeRemaining  = AttributeToInt(battery["EstimatedChargeRemaining"]);
        m_EstimatedRunTime          = AttributeToInt(battery["EstimatedRunTime"]);
        m_Status                    = AttributeToString(battery["Status"]);
        InterpretPowerStatus(battery["BatteryStatus"]);

        return true;
    }

    private void InterpretPowerStatus(object batteryStatus) {
        int status = AttributeToInt(batteryStatus);
        // Codes 1, 4 and 5 mean discharging, and 2, 3 and 6 to 9 mean on AC. Codes 10 and 11, and
        // -1 for missing, leave both flags false.
        m_BatteryIsDischarging = (status == 1 || status == 4 || status == 5);
        m_BatteryIsOnAC = (status == 2 || status == 3 || (status >= 6 && status <= 9));
    }

    #endregion // public update methods

    #region private methods for converting data types

    private static string AttributeToString(object o) {
        // "?" marks a missing attribute, so it stays distinct from an empty string.
        return (o != null) ? o.ToString() : "?";
    }

    private static int AttributeToInt(object o) {
        // Parses with the current culture and throws on non-integer text. The constructor and
        // Update catch that.
        return (o != null) ? int.Parse( o.ToString() ) : -1;
    }

    private static string ChemistryToString(object code) {
        switch (AttributeToInt(code)) {
        case 1:
            return "Other";
        case 2:
            return "Unknown";
        case 3:
            return "Lead Acid";
        case 4:
            return "Nickel Cadmium";
        case 5:
            return "Nickel Metal Hydride";
        case 6:
            return "Lithium-ion";
        case 7:
            return "Zinc air";
        case 8:
            return "Lithium Polymer";
        default:
            // Unknown codes keep the raw value; a missing code gives "Unrecognized Battery Type
            // (?)".
            return "Unrecognized Battery Type (" + AttributeToString(code) + ")";
        }
    }

    private static string AvailabilityToString(object code) {
        switch (AttributeToInt(code)) {
        case 1:
            return "Other";
        case 2:
            return "Unknown";
        case 3:
            return "Running or Full Power";
        case 4:
            return "Warning";
        case 5:
            return "In Test";
        case 6:
            return "Not Applicable";
        case 7:
            return "Power Off";
        case 8:
            return "Off Line";
        case 9:
            return "Off Duty";
        case 10:
            return "Degraded";
        case 11:
            return "Not Installed";
        case 12:
            return "Install Error";
        case 13:
            return "Power Save - Unknown";
        case 14:
            return "Power Save - Low Power Mode";
        case 15:
            return "Power Save - Standby";
        case 16:
            return "Power Cycle";
        case 17:
            return "Power Save - Warning";
        default:
            return "Unrecognized Status Code (" + AttributeToString(code) + ")";
        }
    }

    /// <summary>
    /// Uses the same 1 to 11 numbering that InterpretPowerStatus tests.
    /// </summary>
    private static string BatteryStatusToString(object code) {
        switch (AttributeToInt(code)) {
        case 1:
            return "Discharging";
        case 2:
            return "On AC Power";
        case 3:
            return "Fully Charged";
        case 4:
            return "Low";
        case 5:
            return "Critical";
        case 6:
            return "Charging";
        case 7:
            return "Charging and High";
        case 8:
            return "Charging and Low";
        case 9:
            return "Charging and Critical";
        case 10:
            return "Undefined";
        case 11:
            return "Partially Charged";
        default:
            return "Unrecognized Battery Status Code (" + AttributeToString(code) + ")";
        }
    }

    #endregion

} // class BatteryInfo

} // namespace Minotec.BenchmarkUtility

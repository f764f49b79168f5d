/*
 * Models OpenCL workload set types tied to a specific device id. The factory returns the "off"
 * type itself for OFF_ID. Otherwise it checks the id against a major.minor pattern and hands out
 * one cached instance per derived name, so repeated requests share an object. Most properties
 * forward to the wrapped off type, and device ids are converted between dot form and underscore
 * form for XML.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace Minotec.BenchmarkUtility
{
    public interface WorkloadSetTypeOpenCl : WorkloadSetType
    {
        string OpenClDeviceId { get; }
        string OpenClRequiredVersion { get; }
    }

    /// <summary>
    /// This class represents an device specific ("off") OpenCl WorkloadSetType.
    /// Meaning that device selection is done with id.
    /// </summary>
    public class WorkloadSetTypeOpenClDeviceId : WorkloadSetTypeOpenCl
    {
        /// <summary>
        /// Matches one to three digits, a dot, then one to three digits. "1.2" passes, while "1_2",
        /// "1" and "1234.5" fail.
        /// </summary>
        private static string OPEN_CL_DEVICE_ID_PATTERN = @"^\d{1,3}\.\d{1,3}$";
        public static string CORRECT_ID_SEPARATOR = ".";
        public static string XML_ID_SEPARATOR = "_";
        /// <summary>
        /// Keyed by the getName result. Entries are never removed, and access is serialized by the
        /// Synchronized attribute on the factory.
        /// </summary>
        private static readonly Dictionary<string, WorkloadSetTypeOpenClDeviceId> recycledInstances
                = new Dictionary<string, WorkloadSetTypeOpenClDeviceId>();

        private readonly string openClDeviceId;
        private readonly WorkloadSetTypeOpenClOff deviceOffType;

        private WorkloadSetTypeOpenClDeviceId(WorkloadSetTypeOpenClOff deviceOff, string deviceId)
        {
            this.deviceOffType = deviceOff;
            this.openClDeviceId = deviceId;
        }

        /// <summary>
        /// Synchronized on a static method locks on the type, so concurrent callers cannot create
        /// two instances for the same name.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static WorkloadSetTypeOpenCl MakeWorkloadSetTypeOpenCl(
            WorkloadSetTypeOpenClOff deviceOff, string deviceId)
        {
            // OFF_ID is checked before the pattern, so it returns the caller's own off instance
            // and never touches the cache.
            if (deviceId == WorkloadSetTypeOpenClOff.OFF_ID)
                return deviceOff;

            if (Regex.IsMatch(deviceId, OPEN_CL_DEVICE_ID_PATTERN))
            {
                // The name is the off type's NameBase, then XML_SEPARATOR, then the id in XML
                // form. For example, "1.2" contributes "1_2".
                string name = getName(deviceOff, deviceId);
                // Instances are shared with incoming info from external second run
                if (recycledInstances.ContainsKey(name))
                {
                    return recycledInstances[name];
                }

                var result = new WorkloadSetTypeOpenClDeviceId(deviceOff, deviceId);
                recycledInstances[name] = result;
                return result;
            }

            // Any id that is neither OFF_ID nor in major.minor form, such as "" or "abc", ends
            // here.
            throw new System.ArgumentException("The deviceId " + deviceId + " did not match built in pattern.");
        }

        /// <summary>
        /// Every device variant shares the off type's base UI name.
        /// </summary>
        public string UiName
        {
            get { return deviceOffType.UiNameBase; }
        }

        public string Name
        {
            get { return getName(deviceOffType, openClDeviceId); }
        }

        public static string getName(WorkloadSetTypeOpenClOff deviceOff, string deviceId)
        {
            return deviceOff.NameBase + WorkloadSetTypeOpenClOff.XML_SEPARATOR + ConvertDeviceIdToXml(deviceId);
        }

        public bool IsOpenClDetect
        {
            get { return true; }
        }

        public WorkloadSetType RootType
        {
            get { return deviceOffType; }
        }

        public string OpenClDeviceId
        {
            get { return openClDeviceId; }
        }

        public string OpenClRequiredVersion
        {
            get { return deviceOffType.OpenClRequiredVersion; }
        }

        public override string ToString()
        {
            return "WorkloadSetTypeOpenClDeviceId:" + Name;
        }

        /// <summary>
        /// Replaces every underscore with a dot, so "1_2" becomes "1.2". ConvertDeviceIdToXml does
        /// the reverse.
        /// </summary>
        public static string ConvertDeviceIdFromXml(string deviceIdInXml)
        {
            return deviceIdInXml.Replace(XML_ID_SEPARATOR, CORRECT_ID_SEPARATOR);
        }

        public static string ConvertDeviceIdToXml(string deviceId)
        {
            return deviceId.Replace(CORRECT_ID_SEPARATOR, XML_ID_SEPARATOR);
        }

        public double MinRunTimeEstimate
        {
            get { return deviceOffType.MinRunTimeEstimate; }
        }

        public double MaxRunTimeEstimate
        {
            get { return deviceOffType.MaxRunTimeEstimate; }
        }

        public string UiImage
        {
            get { return deviceOffType.UiImage; }
        }

        /// <summary>
        /// Divides by 60 in double arithmetic. Min 300 and max 600 give "5 - 10", equal values of
        /// 300 give "5", and 90 gives "1.5".
        /// </summary>
        public string UiRunTimeEstimate
        {
            get
            {
                if (MinRunTimeEstimate == MaxRunTimeEstimate)
                {
                    var min = MinRunTimeEstimate / 60;
                    return min.ToString();
                }
                else
                {
                    var min = MinRunTimeEstimate / 60;
                    return min.ToString() + " - " + (MaxRunTimeEstimate / 60);
                }
            }
        }
    }
}

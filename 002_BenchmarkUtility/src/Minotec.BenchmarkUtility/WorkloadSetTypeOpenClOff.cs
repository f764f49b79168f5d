/*
 * Defines the OpenCL workloads in their device-off form as fixed static instances, each recorded
 * in a static list by its private constructor. The key name is built on each access from the base
 * name, the separator and the off identifier, so "Pcm8OpenCLVideoChat" becomes
 * "Pcm8OpenCLVideoChat_off". The display name is the base text with no device part.
 * WorkloadSetTypeUtil indexes these entries by full name and by base name, which lets names with
 * other device suffixes fall back to the matching entry here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Minotec.BenchmarkUtility
{
    public class WorkloadSetTypeOpenClOff : WorkloadSetTypeOpenCl, WorkloadSetType
    {
        public static readonly string OFF_ID = "off";
        /// <summary>
        /// Used both to build Name here and to split incoming names in
        /// WorkloadSetTypeUtil.GetByName. The two stay consistent because they read this same field
        /// at the time of use.
        /// </summary>
        public static string XML_SEPARATOR = "_";

        /// <summary>
        /// Declared before the entries so that the list exists when their constructors add to it,
        /// since static initializers run in text order.
        /// </summary>
        private static List<WorkloadSetTypeOpenClOff> AllObjects = new List<WorkloadSetTypeOpenClOff>();

        public static readonly WorkloadSetTypeOpenClOff Pcm8OpenCLVideoChatDeviceOff = new WorkloadSetTypeOpenClOff("Pcm8OpenCLVideoChat", "OpenCL test - Video Chat encoding", "1.1",  "N.jpg", 60, 120);
        public static readonly WorkloadSetTypeOpenClOff Pcm8OpenCLVideoGroupChatDeviceOff = new WorkloadSetTypeOpenClOff("Pcm8OpenCLVideoGroupChat", "OpenCL test - Video Group Chat", "1.1", "P.jpg", 60, 120);
        public static readonly WorkloadSetTypeOpenClOff Pcm8OpenCLVideoEditing2DeviceOff = new WorkloadSetTypeOpenClOff("Pcm8OpenCLVideoEditing2", "OpenCL test - Video Editing 2", "1.2",  "K.jpg", 60, 120);
		public static readonly WorkloadSetTypeOpenClOff Pcm85OpenCLVideoChatDeviceOff = new WorkloadSetTypeOpenClOff("Pcm85OpenCLVideoChat", "OpenCL test - Video Chat encoding v2", "1.1",  "N.jpg", 60, 120);
		public static readonly WorkloadSetTypeOpenClOff Pcm85OpenCLVideoGroupChatDeviceOff = new WorkloadSetTypeOpenClOff("Pcm85OpenCLVideoGroupChat", "OpenCL test - Video Group Chat v2", "1.1", "P.jpg", 60, 120);
		public static readonly WorkloadSetTypeOpenClOff Pcm85OpenCLVideoEditing4k1DeviceOff = new WorkloadSetTypeOpenClOff("Pcm85OpenCLVideoEditing4k1", "OpenCL test - Video Editing 4k 1", "1.2", "P.jpg", 60, 120);
		public static readonly WorkloadSetTypeOpenClOff Pcm85OpenCLVideoEditing4k2DeviceOff = new WorkloadSetTypeOpenClOff("Pcm85OpenCLVideoEditing4k2", "OpenCL test - Video Editing 4k  2", "1.2", "K.jpg", 60, 120);

        private readonly string uiNameBase; // workload name without OpenCL device
        private readonly string nameBase; // workload name without OpenCL device
        private readonly string requiredOpenClVersion;
        /// <summary>
        /// Estimates are stored as int, unlike the double fields in WorkloadSetTypeEnum, so the
        /// run-time text below uses integer division.
        /// </summary>
        private readonly int minRunTimeEstimate;
        private readonly int maxRunTimeEstimate;
        private readonly String uiImage;

        private WorkloadSetTypeOpenClOff(string nameBase, string uiNameBase, string requiredOpenClVersion, string uiImage,int minRuntimeEstimate, int maxRuntimeEstimate)
        {
            this.uiNameBase = uiNameBase;
            this.nameBase = nameBase;
            this.requiredOpenClVersion = requiredOpenClVersion;
            this.uiImage = uiImage;
            this.minRunTimeEstimate = minRuntimeEstimate;
            this.maxRunTimeEstimate = maxRuntimeEstimate;
            AllObjects.Add(this);
        }

        public string UiNameBase
        {
            get { return uiNameBase; }
        }

        public string NameBase
        {
            get { return nameBase; }
        }

        public string UiName
        {
            get { return uiNameBase; }
        }

        public string Name
        {
            get
            {
                return nameBase + XML_SEPARATOR + OFF_ID;
            }
        }

        public bool IsOpenClDetect
        {
            get
            {
                return true;
            }
        }

        public WorkloadSetType RootType
        {
            get { return this; }
        }

        public static ReadOnlyCollection<WorkloadSetTypeOpenClOff> GetAll()
        {
            return AllObjects.AsReadOnly();
        }

        /// <summary>
        /// Always the off identifier for this class. GetByName in WorkloadSetTypeUtil builds other
        /// device variants from these base entries through MakeWorkloadSetTypeOpenCl.
        /// </summary>
        public string OpenClDeviceId
        {
            get
            {
                return OFF_ID;
            }
        }

        public string OpenClRequiredVersion
        {
            get
            {
                return requiredOpenClVersion;
            }
        }

        public override String ToString() 
		{
            return "WorkloadSetTypeOpenClOff:" + this.Name;
        }

        public string UiImage
        {
            get { return uiImage; }
        }

        public double MinRunTimeEstimate
        {
            get { return minRunTimeEstimate; }
        }

        public double MaxRunTimeEstimate
        {
            get { return maxRunTimeEstimate; }
        }

        /// <summary>
        /// Integer division truncates. 60 and 120 give "1 - 2", but an estimate of 90 would show as
        /// 1, not 1.5.
        /// </summary>
        public string UiRunTimeEstimate
        {
            get
            {
                if (this.minRunTimeEstimate == this.maxRunTimeEstimate)
                {
                    return (this.minRunTimeEstimate / 60).ToString();
                }
                else
                {
                    return (this.minRunTimeEstimate / 60).ToString() + " - " + (this.maxRunTimeEstimate / 60).ToString();
                }
            }
        }
    }
}

/*
 * Static lookups between workloads and the workload sets that group them. One hand-written table
 * maps each workload to its set. The static constructor inverts that table into a read-only
 * workload list per set, and a name index is built from WorkloadType.GetAll. Lookups go through
 * dictionary indexers, so an unknown workload, set or name throws KeyNotFoundException rather than
 * returning null. Set-based queries first resolve the set's RootType, which lets variant sets
 * reuse their root's workloads.
 */
namespace Minotec.BenchmarkUtility
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class WorkloadTypeUtil
    {
        /// <summary>
        /// The source table for every other lookup in this class. Several workloads can map to one
        /// set; for example, both video chat workloads map to Pcm8VideoChat. The OpenCL-disabled
        /// sets come from WorkloadSetTypeOpenClOff instead of WorkloadSetTypeEnum. The collection
        /// initializer calls Add, so a repeated workload key throws during type initialization and
        /// makes the whole class unusable.
        /// </summary>
        private static readonly Dictionary<WorkloadType, WorkloadSetType> workloadSetByWorkload = new Dictionary<WorkloadType, WorkloadSetType>
            {
                // PCMark Bonus Tests:
                { WorkloadType.DMCloudGateGt1, WorkloadSetTypeEnum.DmCloudGateGt1 },
                { WorkloadType.DMCloudGateGt2, WorkloadSetTypeEnum.DmCloudGateGt2 },
                { WorkloadType.DMCloudGatePhysics, WorkloadSetTypeEnum.DmCloudGatePhysics },
                { WorkloadType.DMCloudGateDemo, WorkloadSetTypeEnum.DmCloudGateDemo },
                { WorkloadType.DMIceStormGt1, WorkloadSetTypeEnum.DmIceStormGt1 },
                { WorkloadType.DMIceStormGt2, WorkloadSetTypeEnum.DmIceStormGt2 },
                { WorkloadType.DMIceStormPhysics, WorkloadSetTypeEnum.DmIceStormPhysics },
                { WorkloadType.DMIceStormDemo, WorkloadSetTypeEnum.DmIceStormDemo },
                { WorkloadType.DMIceStormGt1X, WorkloadSetTypeEnum.DmIceStormGt1X },
                { WorkloadType.DMIceStormGt2X, WorkloadSetTypeEnum.DmIceStormGt2X },
                { WorkloadType.DMIceStormPhysicsX, WorkloadSetTypeEnum.DmIceStormPhysicsX },
                { WorkloadType.DMIceStormDemoX, WorkloadSetTypeEnum.DmIceStormDemoX },
                { WorkloadType.DMIceStormGt1U, WorkloadSetTypeEnum.DmIceStormGt1U },
                { WorkloadType.DMIceStormGt2U, WorkloadSetTypeEnum.DmIceStormGt2U },
                { WorkloadType.DMIceStormPhysicsU, WorkloadSetTypeEnum.DmIceStormPhysicsU },
                { WorkloadType.DMIceStormDemoU, WorkloadSetTypeEnum.DmIceStormDemoU },
                { WorkloadType.DMFireStrikeGt1P, WorkloadSetTypeEnum.DmFireStrikeGt1P },
                { WorkloadType.DMFireStrikeGt2P, WorkloadSetTypeEnum.DmFireStrikeGt2P },
                { WorkloadType.DMFireStrikePhysicsP, WorkloadSetTypeEnum.DmFireStrikePhysicsP },
                { WorkloadType.DMFireStrikeCombinedP, WorkloadSetTypeEnum.DmFireStrikeCombinedP },
                { WorkloadType.DMFireStrikeDemoP, WorkloadSetTypeEnum.DmFireStrikeDemoP },
                { WorkloadType.DMFireStrikeGt1X, WorkloadSetTypeEnum.DmFireStrikeGt1X },
                { WorkloadType.DMFireStrikeGt2X, WorkloadSetTypeEnum.DmFireStrikeGt2X },
                { WorkloadType.DMFireStrikePhysicsX, WorkloadSetTypeEnum.DmFireStrikePhysicsX },
                { WorkloadType.DMFireStrikeCombinedX, WorkloadSetTypeEnum.DmFireStrikeCombinedX },
                { WorkloadType.DMFireStrikeDemoX, WorkloadSetTypeEnum.DmFireStrikeDemoX },

                // Pcm 8 Workloads:
                { WorkloadType.Pcm8TheWebJunglePin, WorkloadSetTypeEnum.Pcm8TheWebJunglePin },
                { WorkloadType.Pcm8TheWebAmazonia, WorkloadSetTypeEnum.Pcm8TheWebAmazonia },
                { WorkloadType.Pcm8Writing, WorkloadSetTypeEnum.Pcm8Writing },
                { WorkloadType.Pcm8VideoToGo720p, WorkloadSetTypeEnum.Pcm8VideoToGo720p },
                { WorkloadType.Pcm8VideoToGo1080p, WorkloadSetTypeEnum.Pcm8VideoToGo1080p },
                { WorkloadType.Pcm8MusicToGo, WorkloadSetTypeEnum.Pcm8MusicToGo },
                { WorkloadType.Pcm8CasualGaming, WorkloadSetTypeEnum.Pcm8CasualGaming },
                { WorkloadType.Pcm8InteractivePhotoEditing, WorkloadSetTypeEnum.Pcm8InteractivePhotoEditing },
                { WorkloadType.Pcm8BatchPhotoEditing, WorkloadSetTypeEnum.Pcm8BatchPhotoEditing },
                { WorkloadType.Pcm8BatchVideoEditing1, WorkloadSetTypeEnum.Pcm8BatchVideoEditing1 },
                { WorkloadType.Pcm8BatchVideoEditing2, WorkloadSetTypeEnum.Pcm8BatchVideoEditing2 },
                { WorkloadType.Pcm8MainstreamGaming1, WorkloadSetTypeEnum.Pcm8MainstreamGaming1 },
                { WorkloadType.Pcm8MainstreamGaming2, WorkloadSetTypeEnum.Pcm8MainstreamGaming2 },
                { WorkloadType.Pcm8VideoChatVideoPlayback1, WorkloadSetTypeEnum.Pcm8VideoChat },
                { WorkloadType.Pcm8VideoChatVideoEncoding, WorkloadSetTypeEnum.Pcm8VideoChat },
                { WorkloadType.Pcm8VideoGroupChatVideoPlayback1, WorkloadSetTypeEnum.Pcm8VideoGroupChat },
                { WorkloadType.Pcm8VideoGroupChatVideoPlayback2, WorkloadSetTypeEnum.Pcm8VideoGroupChat },
                { WorkloadType.Pcm8VideoGroupChatVideoPlayback3, WorkloadSetTypeEnum.Pcm8VideoGroupChat },
                { WorkloadType.Pcm8VideoGroupChatVideoEncoding, WorkloadSetTypeEnum.Pcm8VideoGroupChat },

                // Pcm 85 Workloads:
                { WorkloadType.Pcm85VideoChatVideoPlayback1, WorkloadSetTypeEnum.Pcm85VideoChat },
                { WorkloadType.Pcm85VideoChatVideoEncoding, WorkloadSetTypeEnum.Pcm85VideoChat },
                { WorkloadType.Pcm85VideoGroupChatVideoPlayback1, WorkloadSetTypeEnum.Pcm85VideoGroupChat },
                { WorkloadType.Pcm85VideoGroupChatVideoPlayback2, WorkloadSetTypeEnum.Pcm85VideoGroupChat },
                { WorkloadType.Pcm85VideoGroupChatVideoPlayback3, WorkloadSetTypeEnum.Pcm85VideoGroupChat },
                { WorkloadType.Pcm85VideoGroupChatVideoEncoding, WorkloadSetTypeEnum.Pcm85VideoGroupChat },

                // Pcm8 Storage Workloads:
                { WorkloadType.Pcm8StorageWorldOfWarcraft, WorkloadSetTypeEnum.Pcm8StorageWorldOfWarcraft },
                { WorkloadType.Pcm8StorageBattlefield3, WorkloadSetTypeEnum.Pcm8StorageBattlefield3 },
                { WorkloadType.Pcm8StorageAdobePhotoshopLight, WorkloadSetTypeEnum.Pcm8StorageAdobePhotoshopLight },
                { WorkloadType.Pcm8StorageAdobePhotoshopHeavy, WorkloadSetTypeEnum.Pcm8StorageAdobePhotoshopHeavy },
                { WorkloadType.Pcm8StorageAdobeInDesign, WorkloadSetTypeEnum.Pcm8StorageAdobeInDesign },
                { WorkloadType.Pcm8StorageAdobeAfterEffects, WorkloadSetTypeEnum.Pcm8StorageAdobeAfterEffects },
                { WorkloadType.Pcm8StorageAdobeIllustrator, WorkloadSetTypeEnum.Pcm8StorageAdobeIllustrator },
                { WorkloadType.Pcm8StorageMicrosoftWord, WorkloadSetTypeEnum.Pcm8StorageMicrosoftWord },
                { WorkloadType.Pcm8StorageMicrosoftExcel, WorkloadSetTypeEnum.Pcm8StorageMicrosoftExcel },
                { WorkloadType.Pcm8StorageMicrosoftPowerPoint, WorkloadSetTypeEnum.Pcm8StorageMicrosoftPowerPoint },
                { WorkloadType.Pcm8ExpandedStorageConsistency, WorkloadSetTypeEnum.Pcm8ExpandedStorageConsistency },
                { WorkloadType.Pcm8ExpandedStorageAdaptivity, WorkloadSetTypeEnum.Pcm8ExpandedStorageAdaptivity },

                // Pcm85 Storage Workloads:
                { WorkloadType.Pcm85StorageConsistency, WorkloadSetTypeEnum.Pcm85StorageConsistency },
                { WorkloadType.Pcm85StorageAdaptivity, WorkloadSetTypeEnum.Pcm85StorageAdaptivity },

                // Pcm_8_Extended Workloads:
                { WorkloadType.Pcm8AdobePhotoshopLight, WorkloadSetTypeEnum.Pcm8AdobePhotoshopLight },
                { WorkloadType.Pcm8AdobePhotoshopHeavy, WorkloadSetTypeEnum.Pcm8AdobePhotoshopHeavy },
                { WorkloadType.Pcm8AdobeInDesign, WorkloadSetTypeEnum.Pcm8AdobeInDesign },
                { WorkloadType.Pcm8AdobeAfterEffects, WorkloadSetTypeEnum.Pcm8AdobeAfterEffects },
                { WorkloadType.Pcm8AdobeIllustrator, WorkloadSetTypeEnum.Pcm8AdobeIllustrator },
                { WorkloadType.Pcm8MicrosoftWord, WorkloadSetTypeEnum.Pcm8MicrosoftWord },
                { WorkloadType.Pcm8MicrosoftExcel, WorkloadSetTypeEnum.Pcm8MicrosoftExcel },
                { WorkloadType.Pcm8MicrosoftPowerPoint, WorkloadSetTypeEnum.Pcm8MicrosoftPowerPoint },

                // Pcm_8_5_Extended Workloads
                { WorkloadType.Pcm85LibreOfficeCalc, WorkloadSetTypeEnum.Pcm85LibreOfficeCalc },
                { WorkloadType.Pcm85Tesseract, WorkloadSetTypeEnum.Pcm85Tesseract },
                { WorkloadType.Pcm85VideoEditing4k1, WorkloadSetTypeEnum.Pcm85VideoEditing4k1 },
                { WorkloadType.Pcm85VideoEditing4k2, WorkloadSetTypeEnum.Pcm85VideoEditing4k2 },
                { WorkloadType.Pcm85AdvancedPhotoEditing1, WorkloadSetTypeEnum.Pcm85AdvancedPhotoEditing1 },
                { WorkloadType.Pcm85AdvancedPhotoEditing2, WorkloadSetTypeEnum.Pcm85AdvancedPhotoEditing2 },

                // Pcm_8_OpenCL_Disabled Workloads
                { WorkloadType.Pcm8OpenCLVideoChatVideoPlayback1, WorkloadSetTypeOpenClOff.Pcm8OpenCLVideoChatDeviceOff },
                { WorkloadType.Pcm8OpenCLVideoChatVideoEncoding, WorkloadSetTypeOpenClOff.Pcm8OpenCLVideoChatDeviceOff },
                { WorkloadType.Pcm8OpenCLVideoGroupChatVideoPlayback1, WorkloadSetTypeOpenClOff.Pcm8OpenCLVideoGroupChatDeviceOff },
                { WorkloadType.Pcm8OpenCLVideoGroupChatVideoPlayback2, WorkloadSetTypeOpenClOff.Pcm8OpenCLVideoGroupChatDeviceOff },
                { WorkloadType.Pcm8OpenCLVideoGroupChatVideoPlayback3, WorkloadSetTypeOpenClOff.Pcm8OpenCLVideoGroupChatDeviceOff },
                { WorkloadType.Pcm8OpenCLVideoGroupChatVideoEncoding, WorkloadSetTypeOpenClOff.Pcm8OpenCLVideoGroupChatDeviceOff },

                // Pcm_85_OpenCL_Disabled Workloads
                { WorkloadType.Pcm85OpenCLVideoChatVideoPlayback1, WorkloadSetTypeOpenClOff.Pcm85OpenCLVideoChatDeviceOff },
                { WorkloadType.Pcm85OpenCLVideoChatVideoEncoding, WorkloadSetTypeOpenClOff.Pcm85OpenCLVideoChatDeviceOff },
                { WorkloadType.Pcm85OpenCLVideoGroupChatVideoPlayback1, WorkloadSetTypeOpenClOff.Pcm85OpenCLVideoGroupChatDeviceOff },
                { WorkloadType.Pcm85OpenCLVideoGroupChatVideoPlayback2, WorkloadSetTypeOpenClOff.Pcm85OpenCLVideoGroupChatDeviceOff },
                { WorkloadType.Pcm85OpenCLVideoGroupChatVideoPlayback3, WorkloadSetTypeOpenClOff.Pcm85OpenCLVideoGroupChatDeviceOff },
                { WorkloadType.Pcm85OpenCLVideoGroupChatVideoEncoding, WorkloadSetTypeOpenClOff.Pcm85OpenCLVideoGroupChatDeviceOff },

                // Pcm_8_5_OpenCL_Disabled Workloads
                { WorkloadType.Pcm8OpenCLBatchVideoEditing2, WorkloadSetTypeOpenClOff.Pcm8OpenCLVideoEditing2DeviceOff },
                { WorkloadType.Pcm85OpenCLVideoEditing4k1, WorkloadSetTypeOpenClOff.Pcm85OpenCLVideoEditing4k1DeviceOff },
                { WorkloadType.Pcm85OpenCLVideoEditing4k2, WorkloadSetTypeOpenClOff.Pcm85OpenCLVideoEditing4k2DeviceOff },
            };

        /// <summary>
        /// Filled only by the static constructor. C# runs static field initializers before the
        /// static constructor body, so the table above is already built when this is filled. The
        /// values are read-only wrappers, so callers cannot change the lists.
        /// </summary>
        private static readonly IDictionary<WorkloadSetType, ReadOnlyCollection<WorkloadType>> workloadsBySet = new Dictionary<WorkloadSetType, ReadOnlyCollection<WorkloadType>>();
        /// <summary>
        /// Built from WorkloadType.GetAll, independent of the table above. ToDictionary throws on a
        /// repeated Name, so workload names must be unique for the class to initialize.
        /// </summary>
        private static readonly IDictionary<string, WorkloadType> byName = WorkloadType.GetAll().ToDictionary(x => x.Name, x => x);

        /// <summary>
        /// Inverts the table once for the sets returned by both set enumerations. Each set is a
        /// full linear scan of the table. A set with no mapped workloads gets an empty list instead
        /// of no entry, so GetWorkloads does not throw for it.
        /// </summary>
        static WorkloadTypeUtil()
        {
            foreach (var workloadSet in WorkloadSetTypeEnum.GetAll())
            {
                // The == here compares references because both operands are typed as the
                // WorkloadSetType interface. Matching depends on the table holding the same
                // instances that GetAll returns. For Pcm8VideoGroupChat this yields four
                // workloads: three playbacks and one encoding.
                var list = workloadSetByWorkload.Where(it => it.Value == workloadSet).Select(it => it.Key).ToList();
                workloadsBySet[workloadSet] = list.AsReadOnly();
            }
            
            // Same inversion for the OpenCL-disabled sets. The indexer assignment overwrites
            // rather than throws, so a set returned by both enumerations would keep the second
            // list.
            foreach (var workloadSet in WorkloadSetTypeOpenClOff.GetAll())
            {
                var list = workloadSetByWorkload.Where(it => it.Value == workloadSet).Select(it => it.Key).ToList();
                workloadsBySet[workloadSet] = list.AsReadOnly();
            }
        }

        /// <summary>
        /// Direct table lookup: a workload missing from the table throws KeyNotFoundException.
        /// </summary>
        public static WorkloadSetType GetWorkloadSet(WorkloadType workload)
        {
            return workloadSetByWorkload[workload];
        }

        /// <summary>
        /// Returns the workloads of the set's root, not of the set itself, so any set whose
        /// RootType points elsewhere yields that root's list.
        /// </summary>
        public static ReadOnlyCollection<WorkloadType> GetWorkloads(WorkloadSetType set)
        {
            if (set == null)
            {
                // The single-string ArgumentNullException constructor takes this text as the
                // parameter name.
                throw new ArgumentNullException("WorkloadSet was null");
            }

            // A null RootType would make the dictionary indexer below throw ArgumentNullException.
            var rootSet = set.RootType;

            return workloadsBySet[rootSet];
        }

        /// <summary>
        /// Exact lookup with the default ordinal, case-sensitive string comparer. An unknown name
        /// throws KeyNotFoundException.
        /// </summary>
        public static WorkloadType GetByName(string name)
        {
            return byName[name];
        }

        /// <summary>
        /// Matches on the pair of UI names because a workload UI name alone may occur under more
        /// than one set. Both comparisons use string.Equals, so they are case-sensitive. The scan
        /// returns the first matching entry in the dictionary's enumeration order.
        /// </summary>
        public static WorkloadType GetWorkloadBySetAndWorkloadUiNames(string setUiName, string workloadUiName)
        {
            foreach (var item in workloadSetByWorkload)
            {
                if (item.Key.UiName.Equals(workloadUiName) && item.Value.UiName.Equals(setUiName))
                {
                    return item.Key;
                }
            }
            
            // Reached only when no entry matches both names; the message repeats both inputs for
            // diagnosis.
            throw new KeyNotFoundException("Workload with workloadUiName: " + workloadUiName + " and setUiName: " + setUiName + " not found.");
        }

        /// <summary>
        /// The identity test compares internal Name values, but the result is built from UiName
        /// values.
        /// </summary>
        public static string GetWorkloadDisplayName(WorkloadType workload)
        {
            var workloadSet = GetWorkloadSet(workload);

            // Some workload sets have exactly one workload with the exact same
            // name, and to avoid the display name being "Name / Name", just use
            // the single name in these cases:
            if (workloadSet.Name == workload.Name) return workloadSet.UiName;

            // For example, a set with UiName "A" holding a workload with a different Name and
            // UiName "B" yields "A / B".
            return workloadSet.UiName + " / " + workload.UiName;
        }

        /// <summary>
        /// Compares by reference against the root of the given set, so a variant set reports that
        /// it can contain its root's workloads. A workload absent from the table throws instead of
        /// returning false.
        /// </summary>
        public static bool CanContain(WorkloadSetType workloadSetType, WorkloadType workloadType)
        {
            return GetWorkloadSet(workloadType) == workloadSetType.RootType;
        }

        /// <summary>
        /// True only when the set's runtime type is exactly WorkloadSetTypeEnum. Sets from
        /// WorkloadSetTypeOpenClOff, or any derived type, give false.
        /// </summary>
        public static bool IsWorkloadSetUnique(WorkloadType workloadInsideSet)
        {
            var set = GetWorkloadSet(workloadInsideSet);
            return set.GetType() == typeof(WorkloadSetTypeEnum);
        }

        /// <summary>
        /// Returns a new list on each call, with one WorkloadKey per table entry built as set then
        /// workload. A set that holds several workloads therefore appears in several keys, and
        /// callers may change the list freely.
        /// </summary>
        public static List<WorkloadKey> GetNonVariableWorkloadKeys()
        {
            var list = new List<WorkloadKey>();
            foreach (var pair in workloadSetByWorkload)
            {
                list.Add(new WorkloadKey(pair.Value, pair.Key));
            }
            return list;
        }
    }
}

/*
 * Defines a fixed catalogue of workloads as static singleton instances, each holding an
 * identifier, a display label and a description resource key. The private constructor appends
 * every new instance to a shared static list. The static field initializers run top to bottom, so
 * that list ends up holding every declared entry in declaration order, with Unknown first, and
 * GetAll hands it out read-only. Registration works only because AllObjects is initialized before
 * the first instance, which C# guarantees here solely through its earlier position in the text. No
 * equality members are overridden, so two values are equal only when they are the same static
 * instance.
 */
#region

using System.Collections.Generic;
using System.Collections.ObjectModel;

#endregion

namespace Minotec.BenchmarkUtility
{
    /// <summary>
    /// Acts like an enumeration that carries data. The constructor is private, so the only values
    /// are the static fields below, and other code can hold and compare WorkloadType references
    /// instead of strings. A new workload needs one more static readonly field here, and it then
    /// appears in GetAll at the position where it is declared, with no other registration step.
    /// </summary>
    public class WorkloadType
    {
        #region Statics

        /// <summary>
        /// This is the registry the constructor appends to, and it must stay above every
        /// WorkloadType field. Static initializers run in textual order, so an instance declared
        /// first would call Add on a null list. The type's static initialization would then fail,
        /// and every member of the class would become unusable. Only the constructor writes to the
        /// list, so it holds exactly the instances declared in this class.
        /// </summary>
        private static List<WorkloadType> AllObjects = new List<WorkloadType>();

        /// <summary>
        /// This fallback entry has an empty Name, UiName and description code. It is registered
        /// like any other entry, so it is the first element GetAll returns, and callers that list
        /// workloads or match on Name need to skip or handle it. Its ToString gives only
        /// "Workload:".
        /// </summary>
        public static readonly WorkloadType Unknown = new WorkloadType("", "", "");

        /// <summary>
        /// The Name of each DM field drops the DM prefix of the field identifier: this field is
        /// DMCloudGateGt1 but its Name is "CloudGateGt1". Field identifiers and Name values are
        /// therefore not interchangeable. In every entry the constructor arguments are, in order,
        /// Name, UiName and the description resource code.
        /// </summary>
        public static readonly WorkloadType DMCloudGateGt1 = new WorkloadType("CloudGateGt1", "CloudGate Gt1",
                                                                              "workload.CloudGateGt1");

        public static readonly WorkloadType DMCloudGateGt2 = new WorkloadType("CloudGateGt2", "CloudGate Gt2",
                                                                              "workload.CloudGateGt2");

        public static readonly WorkloadType DMCloudGatePhysics = new WorkloadType("CloudGatePhysics",
                                                                                  "CloudGate Physics",
                                                                                  "workload.CloudGatePhysics");

        public static readonly WorkloadType DMCloudGateDemo = new WorkloadType("CloudGateDemo", "CloudGate Demo",
                                                                               "workload.CloudGateDemo");
        
        /// <summary>
        /// The IceStorm entries come in three groups of four: no suffix, X and U. Each group has
        /// Gt1, Gt2, Physics and Demo, and the suffix appears in Name, UiName and the resource code
        /// alike, so the twelve entries stay distinct in every field.
        /// </summary>
        public static readonly WorkloadType DMIceStormGt1 = new WorkloadType("IceStormGt1", "IceStorm Gt1",
                                                                             "workload.IceStormGt1");

        public static readonly WorkloadType DMIceStormGt2 = new WorkloadType("IceStormGt2", "IceStorm Gt2",
                                                                             "workload.IceStormGt2");

        public static readonly WorkloadType DMIceStormPhysics = new WorkloadType("IceStormPhysics",
                                                                                 "IceStorm Physics",
                                                                                 "workload.IceStormPhysics");

        public static readonly WorkloadType DMIceStormDemo = new WorkloadType("IceStormDemo", "IceStorm Demo",
                                                                              "workload.IceStormDemo");

        /// <summary>
        /// This is the X group of IceStorm. It differs from the group above only by the X at the
        /// end of each of the three strings.
        /// </summary>
        public static readonly WorkloadType DMIceStormGt1X = new WorkloadType("IceStormGt1X", "IceStorm Gt1X",
                                                                              "workload.IceStormGt1X");

        public static readonly WorkloadType DMIceStormGt2X = new WorkloadType("IceStormGt2X", "IceStorm Gt2X",
                                                                              "workload.IceStormGt2X");

        public static readonly WorkloadType DMIceStormPhysicsX = new WorkloadType("IceStormPhysicsX",
                                                                                  "IceStorm PhysicsX",
                                                                                  "workload.IceStormPhysicsX");

        public static readonly WorkloadType DMIceStormDemoX = new WorkloadType("IceStormDemoX", "IceStorm DemoX",
                                                                               "workload.IceStormDemoX");

        /// <summary>
        /// This is the U group of IceStorm. It follows the same four-entry pattern with a U suffix.
        /// </summary>
        public static readonly WorkloadType DMIceStormGt1U = new WorkloadType("IceStormGt1U", "IceStorm Gt1U",
                                                                              "workload.IceStormGt1U");

        public static readonly WorkloadType DMIceStormGt2U = new WorkloadType("IceStormGt2U", "IceStorm Gt2U",
                                                                              "workload.IceStormGt2U");

        public static readonly WorkloadType DMIceStormPhysicsU = new WorkloadType("IceStormPhysicsU",
                                                                                  "IceStorm PhysicsU",
                                                                                  "workload.IceStormPhysicsU");

        public static readonly WorkloadType DMIceStormDemoU = new WorkloadType("IceStormDemoU", "IceStorm DemoU",
                                                                               "workload.IceStormDemoU");

        /// <summary>
        /// The FireStrike entries come in a P group and an X group. Only these groups have a
        /// Combined entry beside Gt1, Gt2, Physics and Demo, which makes five entries per group.
        /// </summary>
        public static readonly WorkloadType DMFireStrikeGt1P = new WorkloadType("FireStrikeGt1P", "FireStrike Gt1P",
                                                                                "workload.FireStrikeGt1P");

        public static readonly WorkloadType DMFireStrikeGt2P = new WorkloadType("FireStrikeGt2P", "FireStrike Gt2P",
                                                                                "workload.FireStrikeGt2P");

        public static readonly WorkloadType DMFireStrikePhysicsP = new WorkloadType("FireStrikePhysicsP",
                                                                                    "FireStrike PhysicsP",
                                                                                    "workload.FireStrikePhysicsP");

        public static readonly WorkloadType DMFireStrikeCombinedP = new WorkloadType("FireStrikeCombinedP",
                                                                                     "FireStrike CombinedP",
                                                                                     "workload.FireStrikeCombinedP");

        public static readonly WorkloadType DMFireStrikeDemoP = new WorkloadType("FireStrikeDemoP", "FireStrike DemoP",
                                                                                 "workload.FireStrikeDemoP");

        public static readonly WorkloadType DMFireStrikeGt1X = new WorkloadType("FireStrikeGt1X", "FireStrike Gt1X",
                                                                                "workload.FireStrikeGt1X");

        public static readonly WorkloadType DMFireStrikeGt2X = new WorkloadType("FireStrikeGt2X", "FireStrike Gt2X",
                                                                                "workload.FireStrikeGt2X");

        public static readonly WorkloadType DMFireStrikePhysicsX = new WorkloadType("FireStrikePhysicsX",
                                                                                    "FireStrike PhysicsX",
                                                                                    "workload.FireStrikePhysicsX");

        public static readonly WorkloadType DMFireStrikeCombinedX = new WorkloadType("FireStrikeCombinedX",
                                                                                     "FireStrike CombinedX",
                                                                                     "workload.FireStrikeCombinedX");

        public static readonly WorkloadType DMFireStrikeDemoX = new WorkloadType("FireStrikeDemoX", "FireStrike DemoX",
                                                                                 "workload.FireStrikeDemoX");

        /// <summary>
        /// Pcm8 entries keep their Pcm8 prefix in Name, unlike the DM entries. Their UiName is a
        /// free-form label without the prefix, and a label such as "Web Browsing - JunglePin"
        /// cannot be turned back into a Name, so anything stored or looked up should use Name.
        /// </summary>
        public static readonly WorkloadType Pcm8TheWebJunglePin = new WorkloadType("Pcm8TheWebJunglePin",
                                                                                   "Web Browsing - JunglePin",
                                                                                   "workload.Pcm8TheWebJunglePin");

        public static readonly WorkloadType Pcm8TheWebAmazonia = new WorkloadType("Pcm8TheWebAmazonia",
                                                                                  "Web Browsing - Amazonia",
                                                                                  "workload.Pcm8TheWebAmazonia");

        public static readonly WorkloadType Pcm8Writing = new WorkloadType("Pcm8Writing", "Writing",
                                                                           "workload.Pcm8Writing");

        /// <summary>
        /// The two Video To Go entries are told apart in UiName only by "part 1" and "part 2".
        /// Their Name values instead carry the 720p and 1080p endings.
        /// </summary>
        public static readonly WorkloadType Pcm8VideoToGo720p = new WorkloadType("Pcm8VideoToGo720p",
                                                                                 "Video To Go part 1",
                                                                                 "workload.Pcm8VideoToGo720p");

        public static readonly WorkloadType Pcm8VideoToGo1080p = new WorkloadType("Pcm8VideoToGo1080p",
                                                                                  "Video To Go part 2",
                                                                                  "workload.Pcm8VideoToGo1080p");

        public static readonly WorkloadType Pcm8MusicToGo = new WorkloadType("Pcm8MusicToGo", "Music To Go",
                                                                             "workload.Pcm8MusicToGo");

        public static readonly WorkloadType Pcm8CasualGaming = new WorkloadType("Pcm8CasualGaming", "Casual Gaming",
                                                                                "workload.Pcm8CasualGaming");

        public static readonly WorkloadType Pcm8InteractivePhotoEditing = new WorkloadType(
            "Pcm8InteractivePhotoEditing", "Photo Editing", "workload.Pcm8InteractivePhotoEditing");

        public static readonly WorkloadType Pcm8BatchPhotoEditing = new WorkloadType("Pcm8BatchPhotoEditing",
                                                                                     "Batch Photo Editing",
                                                                                     "workload.Pcm8BatchPhotoEditing");

        public static readonly WorkloadType Pcm8BatchVideoEditing1 = new WorkloadType("Pcm8BatchVideoEditing1",
                                                                                      "Video Editing part 1",
                                                                                      "workload.Pcm8BatchVideoEditing1");

        public static readonly WorkloadType Pcm8BatchVideoEditing2 = new WorkloadType("Pcm8BatchVideoEditing2",
                                                                                      "Video Editing part 2",
                                                                                      "workload.Pcm8BatchVideoEditing2");

        public static readonly WorkloadType Pcm8MainstreamGaming1 = new WorkloadType("Pcm8MainstreamGaming1",
                                                                                     "Mainstream Gaming part 1",
                                                                                     "workload.Pcm8MainstreamGaming1");

        public static readonly WorkloadType Pcm8MainstreamGaming2 = new WorkloadType("Pcm8MainstreamGaming2",
                                                                                     "Mainstream Gaming part 2",
                                                                                     "workload.Pcm8MainstreamGaming2");

        /// <summary>
        /// The chat entries are separate instances for playback and encoding. The group chat has
        /// three playback entries, numbered in both Name and UiName, and one encoding entry.
        /// </summary>
        public static readonly WorkloadType Pcm8VideoChatVideoPlayback1 = new WorkloadType(
            "Pcm8VideoChatVideoPlayback1", "Video Chat playback 1", "workload.Pcm8VideoChatVideoPlayback1");

        public static readonly WorkloadType Pcm8VideoChatVideoEncoding = new WorkloadType("Pcm8VideoChatVideoEncoding",
                                                                                          "Video Chat encoding",
                                                                                          "workload.Pcm8VideoChatVideoEncoding");

        public static readonly WorkloadType Pcm8VideoGroupChatVideoPlayback1 = new WorkloadType(
            "Pcm8VideoGroupChatVideoPlayback1", "Video Group Chat playback 1",
            "workload.Pcm8VideoGroupChatVideoPlayback1");

        public static readonly WorkloadType Pcm8VideoGroupChatVideoPlayback2 = new WorkloadType(
            "Pcm8VideoGroupChatVideoPlayback2", "Video Group Chat playback 2",
            "workload.Pcm8VideoGroupChatVideoPlayback2");

        public static readonly WorkloadType Pcm8VideoGroupChatVideoPlayback3 = new WorkloadType(
            "Pcm8VideoGroupChatVideoPlayback3", "Video Group Chat playback 3",
            "workload.Pcm8VideoGroupChatVideoPlayback3");

        public static readonly WorkloadType Pcm8VideoGroupChatVideoEncoding = new WorkloadType(
            "Pcm8VideoGroupChatVideoEncoding", "Video Group Chat encoding",
            "workload.Pcm8VideoGroupChatVideoEncoding");

        /// <summary>
        /// These Pcm85 chat entries mirror the Pcm8 chat entries above, with a Pcm85 prefix in Name
        /// and in the resource code. Their UiName differs from the Pcm8 label only by the trailing
        /// version text.
        /// </summary>
        public static readonly WorkloadType Pcm85VideoChatVideoPlayback1 = new WorkloadType(
            "Pcm85VideoChatVideoPlayback1", "Video Chat playback 1 v2.0.0",
            "workload.Pcm85VideoChatVideoPlayback1");
        public static readonly WorkloadType Pcm85VideoChatVideoEncoding = new WorkloadType("Pcm85VideoChatVideoEncoding",
            "Video Chat encoding v2.0.0", "workload.Pcm85VideoChatVideoEncoding");
        public static readonly WorkloadType Pcm85VideoGroupChatVideoPlayback1 = new WorkloadType(
            "Pcm85VideoGroupChatVideoPlayback1", "Video Group Chat playback 1 v2.0.0",
            "workload.Pcm85VideoGroupChatVideoPlayback1");

        public static readonly WorkloadType Pcm85VideoGroupChatVideoPlayback2 = new WorkloadType(
            "Pcm85VideoGroupChatVideoPlayback2", "Video Group Chat playback 2 v2.0.0",
            "workload.Pcm85VideoGroupChatVideoPlayback2");

        public static readonly WorkloadType Pcm85VideoGroupChatVideoPlayback3 = new WorkloadType(
            "Pcm85VideoGroupChatVideoPlayback3", "Video Group Chat playback 3 v2.0.0",
            "workload.Pcm85VideoGroupChatVideoPlayback3");

        public static readonly WorkloadType Pcm85VideoGroupChatVideoEncoding = new WorkloadType(
            "Pcm85VideoGroupChatVideoEncoding", "Video Group Chat encoding v2.0.0",
            "workload.Pcm85VideoGroupChatVideoEncoding");

      
        /// <summary>
        /// Each application here appears twice: once with a "Storage - " UiName and again further
        /// down without it, for example Pcm8StorageMicrosoftWord here and Pcm8MicrosoftWord below.
        /// The two are separate instances with their own Name and resource code.
        /// </summary>
        public static readonly WorkloadType Pcm8StorageWorldOfWarcraft = new WorkloadType("Pcm8StorageWorldOfWarcraft",
                                                                                          "Storage - World of Warcraft",
                                                                                          "workload.Pcm8StorageWorldOfWarcraft");

        public static readonly WorkloadType Pcm8StorageBattlefield3 = new WorkloadType("Pcm8StorageBattlefield3",
                                                                                        "Storage - Battlefield 3",
                                                                                        "workload.Pcm8StorageBattlefield3");

        public static readonly WorkloadType Pcm8StorageAdobePhotoshopLight = new WorkloadType(
            "Pcm8StorageAdobePhotoshopLight", "Storage - Adobe Photoshop light",
            "workload.Pcm8StorageAdobePhotoshopLight");

        public static readonly WorkloadType Pcm8StorageAdobePhotoshopHeavy = new WorkloadType(
            "Pcm8StorageAdobePhotoshopHeavy", "Storage - Adobe Photoshop heavy",
            "workload.Pcm8StorageAdobePhotoshopHeavy");

        public static readonly WorkloadType Pcm8StorageAdobeInDesign = new WorkloadType("Pcm8StorageAdobeInDesign",
                                                                                         "Storage - Adobe InDesign",
                                                                                         "workload.Pcm8StorageAdobeInDesign");

        public static readonly WorkloadType Pcm8StorageAdobeAfterEffects = new WorkloadType(
            "Pcm8StorageAdobeAfterEffects", "Storage - Adobe After Effects",
            "workload.Pcm8StorageAdobeAfterEffects");

        public static readonly WorkloadType Pcm8StorageAdobeIllustrator = new WorkloadType(
            "Pcm8StorageAdobeIllustrator", "Storage - Adobe Illustrator", "workload.Pcm8StorageAdobeIllustrator");

        public static readonly WorkloadType Pcm8StorageMicrosoftWord = new WorkloadType("Pcm8StorageMicrosoftWord",
                                                                                        "Storage - Microsoft Word",
                                                                                        "workload.Pcm8StorageMicrosoftWord");

        public static readonly WorkloadType Pcm8StorageMicrosoftExcel = new WorkloadType("Pcm8StorageMicrosoftExcel",
                                                                                         "Storage - Microsoft Excel",
                                                                                         "workload.Pcm8StorageMicrosoftExcel");

        public static readonly WorkloadType Pcm8StorageMicrosoftPowerPoint = new WorkloadType(
            "Pcm8StorageMicrosoftPowerPoint", "Storage - Microsoft PowerPoint",
            "workload.Pcm8StorageMicrosoftPowerPoint");

        /// <summary>
        /// The Adaptivity entry's UiName contains the text "(placeholder workload)". That text is
        /// displayed as-is wherever UiName is used, and the entry is still a full member of GetAll.
        /// </summary>
        public static readonly WorkloadType Pcm8ExpandedStorageConsistency = new WorkloadType(
            "Pcm8ExpandedStorageConsistency", "Expanded Storage - Consistency",
            "workload.Pcm8ExpandedStorageConsistency");

        public static readonly WorkloadType Pcm8ExpandedStorageAdaptivity = new WorkloadType(
            "Pcm8ExpandedStorageAdaptivity", "Expanded Storage - Adaptivity (placeholder workload)", "workload.Pcm8ExpandedStorageAdaptivity");

        /// <summary>
        /// These Pcm85 storage entries reuse the Consistency and Adaptivity words with a Pcm85
        /// prefix. Their UiNames are shorter and drop the "Expanded" wording, so they cannot
        /// collide with the Pcm8 entries.
        /// </summary>
        public static readonly WorkloadType Pcm85StorageConsistency = new WorkloadType("Pcm85StorageConsistency", "Storage Consistency", "workload.Pcm85StorageConsistency");

        public static readonly WorkloadType Pcm85StorageAdaptivity = new WorkloadType("Pcm85StorageAdaptivity",
                                                                                      "Storage Adaptivity",
                                                                                      "workload.Pcm85StorageAdaptivity");

        /// <summary>
        /// These are the application entries without the Storage prefix. They are distinct
        /// instances from the "Storage - " entries above, even though the application names match.
        /// </summary>
        public static readonly WorkloadType Pcm8AdobePhotoshopLight = new WorkloadType("Pcm8AdobePhotoshopLight",
                                                                                       "Adobe Photoshop light",
                                                                                       "workload.Pcm8AdobePhotoshopLight");

        public static readonly WorkloadType Pcm8AdobePhotoshopHeavy = new WorkloadType("Pcm8AdobePhotoshopHeavy",
                                                                                       "Adobe Photoshop heavy",
                                                                                       "workload.Pcm8AdobePhotoshopHeavy");

        public static readonly WorkloadType Pcm8AdobeInDesign = new WorkloadType("Pcm8AdobeInDesign", "Adobe InDesign",
                                                                                 "workload.Pcm8AdobeInDesign");

        public static readonly WorkloadType Pcm8AdobeAfterEffects = new WorkloadType("Pcm8AdobeAfterEffects",
                                                                                     "Adobe After Effects",
                                                                                     "workload.Pcm8AdobeAfterEffects");

        public static readonly WorkloadType Pcm8AdobeIllustrator = new WorkloadType("Pcm8AdobeIllustrator",
                                                                                    "Adobe Illustrator",
                                                                                    "workload.Pcm8AdobeIllustrator");

        public static readonly WorkloadType Pcm8MicrosoftWord = new WorkloadType("Pcm8MicrosoftWord",
                                                                                 "Microsoft Word",
                                                                                 "workload.Pcm8MicrosoftWord");

        public static readonly WorkloadType Pcm8MicrosoftExcel = new WorkloadType("Pcm8MicrosoftExcel",
                                                                                  "Microsoft Excel",
                                                                                  "workload.Pcm8MicrosoftExcel");

        public static readonly WorkloadType Pcm8MicrosoftPowerPoint = new WorkloadType("Pcm8MicrosoftPowerPoint",
                                                                                       "Microsoft PowerPoint",
                                                                                       "workload.Pcm8MicrosoftPowerPoint");

        /// <summary>
        /// The first Pcm85 productivity entry keeps the usual pattern, in which the resource code
        /// is "workload." followed by Name.
        /// </summary>
        public static readonly WorkloadType Pcm85LibreOfficeCalc = new WorkloadType("Pcm85LibreOfficeCalc",
                                                                                    "LibreOffice Calc",
                                                                                    "workload.Pcm85LibreOfficeCalc");

        /// <summary>
        /// Unlike its neighbours, this entry's description code is not "workload." followed by
        /// Name: the Name is "Pcm85Tesseract" but the code is "workload.Tesseract". Any code that
        /// builds a resource key from Name, rather than reading DescriptionResourceDictionaryCode,
        /// would look up a different key for this entry.
        /// </summary>
        public static readonly WorkloadType Pcm85Tesseract = new WorkloadType("Pcm85Tesseract", "Tesseract OCR", "workload.Tesseract");

        public static readonly WorkloadType Pcm85AdvancedPhotoEditing1 = new WorkloadType(
            "Pcm85AdvancedPhotoEditing1", "Advanced Photo Editing part 1", "workload.Pcm85AdvancedPhotoEditing1");

        public static readonly WorkloadType Pcm85AdvancedPhotoEditing2 = new WorkloadType(
            "Pcm85AdvancedPhotoEditing2", "Advanced Photo Editing part 2", "workload.Pcm85AdvancedPhotoEditing2");

        /// <summary>
        /// The 4k video editing pair is numbered part 1 and part 2 in both Name and UiName.
        /// </summary>
        public static readonly WorkloadType Pcm85VideoEditing4k1 = new WorkloadType("Pcm85VideoEditing4k1",
                                                                                     "Video Editing 4k part 1",
                                                                                     "workload.Pcm85VideoEditing4k1");

        public static readonly WorkloadType Pcm85VideoEditing4k2 = new WorkloadType("Pcm85VideoEditing4k2",
                                                                                     "Video Editing 4k part 2",
                                                                                     "workload.Pcm85VideoEditing4k2");


        /// <summary>
        /// The Pcm8OpenCL and Pcm85OpenCL groups use identical UiName strings. For example,
        /// Pcm8OpenCLVideoChatVideoPlayback1 and Pcm85OpenCLVideoChatVideoPlayback1 both show
        /// "OpenCL test - Video Chat playback 1". UiName is therefore not unique across GetAll and
        /// cannot serve as a key, while Name differs between the two.
        /// </summary>
        public static readonly WorkloadType Pcm8OpenCLVideoChatVideoPlayback1 = new WorkloadType(
            "Pcm8OpenCLVideoChatVideoPlayback1", "OpenCL test - Video Chat playback 1",
            "workload.Pcm8OpenCLVideoChatVideoPlayback1");

        public static readonly WorkloadType Pcm8OpenCLVideoChatVideoEncoding = new WorkloadType(
            "Pcm8OpenCLVideoChatVideoEncoding", "OpenCL test - Video Chat encoding",
            "workload.Pcm8OpenCLVideoChatVideoEncoding");

        public static readonly WorkloadType Pcm8OpenCLVideoGroupChatVideoPlayback1 = new WorkloadType(
            "Pcm8OpenCLVideoGroupChatVideoPlayback1", "OpenCL test - Video Group Chat playback 1",
            "workload.Pcm8OpenCLVideoGroupChatVideoPlayback1");

        public static readonly WorkloadType Pcm8OpenCLVideoGroupChatVideoPlayback2 = new WorkloadType(
            "Pcm8OpenCLVideoGroupChatVideoPlayback2", "OpenCL test - Video Group Chat playback 2",
            "workload.Pcm8OpenCLVideoGroupChatVideoPlayback2");

        public static readonly WorkloadType Pcm8OpenCLVideoGroupChatVideoPlayback3 = new WorkloadType(
            "Pcm8OpenCLVideoGroupChatVideoPlayback3", "OpenCL test - Video Group Chat playback 3",
            "workload.Pcm8OpenCLVideoGroupChatVideoPlayback3");

        public static readonly WorkloadType Pcm8OpenCLVideoGroupChatVideoEncoding = new WorkloadType(
            "Pcm8OpenCLVideoGroupChatVideoEncoding", "OpenCL test - Video Group Chat encoding",
            "workload.Pcm8OpenCLVideoGroupChatVideoEncoding");

        /// <summary>
        /// This Pcm85 OpenCL chat group has the same six-entry layout as the Pcm8 group above. It
        /// differs only in the Pcm85 prefix of Name and of the resource code.
        /// </summary>
        public static readonly WorkloadType Pcm85OpenCLVideoChatVideoPlayback1 = new WorkloadType(
            "Pcm85OpenCLVideoChatVideoPlayback1", "OpenCL test - Video Chat playback 1",
            "workload.Pcm85OpenCLVideoChatVideoPlayback1");

        public static readonly WorkloadType Pcm85OpenCLVideoChatVideoEncoding = new WorkloadType(
            "Pcm85OpenCLVideoChatVideoEncoding", "OpenCL test - Video Chat encoding",
            "workload.Pcm85OpenCLVideoChatVideoEncoding");

        public static readonly WorkloadType Pcm85OpenCLVideoGroupChatVideoPlayback1 = new WorkloadType(
            "Pcm85OpenCLVideoGroupChatVideoPlayback1", "OpenCL test - Video Group Chat playback 1",
            "workload.Pcm85OpenCLVideoGroupChatVideoPlayback1");

        public static readonly WorkloadType Pcm85OpenCLVideoGroupChatVideoPlayback2 = new WorkloadType(
            "Pcm85OpenCLVideoGroupChatVideoPlayback2", "OpenCL test - Video Group Chat playback 2",
            "workload.Pcm85OpenCLVideoGroupChatVideoPlayback2");

        public static readonly WorkloadType Pcm85OpenCLVideoGroupChatVideoPlayback3 = new WorkloadType(
            "Pcm85OpenCLVideoGroupChatVideoPlayback3", "OpenCL test - Video Group Chat playback 3",
            "workload.Pcm85OpenCLVideoGroupChatVideoPlayback3");

        public static readonly WorkloadType Pcm85OpenCLVideoGroupChatVideoEncoding = new WorkloadType(
            "Pcm85OpenCLVideoGroupChatVideoEncoding", "OpenCL test - Video Group Chat encoding",
            "workload.Pcm85OpenCLVideoGroupChatVideoEncoding");

        /// <summary>
        /// The OpenCL editing entries cover the second Pcm8 batch video editing part and both 4k
        /// parts. Like the rest, they are ordinary instances registered in the same list.
        /// </summary>
        public static readonly WorkloadType Pcm8OpenCLBatchVideoEditing2 = new WorkloadType(
            "Pcm8OpenCLBatchVideoEditing2", "OpenCL test - Video Editing part 2",
            "workload.Pcm8OpenCLBatchVideoEditing2");

        public static readonly WorkloadType Pcm85OpenCLVideoEditing4k1 = new WorkloadType(
            "Pcm85OpenCLVideoEditing4k1", "OpenCL test - Video Editing 4k part 1",
            "workload.Pcm85OpenCLVideoEditing4k1");

        public static readonly WorkloadType Pcm85OpenCLVideoEditing4k2 = new WorkloadType(
            "Pcm85OpenCLVideoEditing4k2", "OpenCL test - Video Editing 4k part 2",
            "workload.Pcm85OpenCLVideoEditing4k2");

        #endregion

        /// <summary>
        /// This is the display label. It is set once in the constructor and is readonly, so every
        /// holder of an instance sees the same value. It may repeat between entries, as in the
        /// OpenCL groups.
        /// </summary>
        public readonly string UiName;
        /// <summary>
        /// This is the identifier string. No two declared entries share a Name, and only Unknown's
        /// is empty. ToString builds its text from this field alone.
        /// </summary>
        public readonly string Name;
        /// <summary>
        /// This is the key for the workload's description text. It is stored exactly as given and
        /// is never derived from Name or checked against it.
        /// </summary>
        public readonly string DescriptionResourceDictionaryCode;

        /// <summary>
        /// The constructor is private, so the static fields are the only instances. Its parameter
        /// order (name, uiName, code) differs from the order of the fields above. A new entry must
        /// pass the identifier first and the display label second; otherwise the two swap without
        /// any error.
        /// </summary>
        private WorkloadType(string name, string uiName, string descriptionResourceDictionaryCode)
        {
            UiName = uiName;
            Name = name;
            DescriptionResourceDictionaryCode = descriptionResourceDictionaryCode;
            // Each instance registers itself here while the static initializers run, so list order
            // equals declaration order. This happens during type initialization, which is why
            // AllObjects must already exist at this point.
            AllObjects.Add(this);
        }

        /// <summary>
        /// Returns every declared workload, including Unknown, in declaration order. Because the
        /// list is filled during type initialization, which finishes before this method can run,
        /// the result is complete.
        /// </summary>
        public static ReadOnlyCollection<WorkloadType> GetAll()
        {
            // AsReadOnly wraps the live list without copying it, so callers cannot add or remove
            // entries through the result. Each call creates a new wrapper over the same list.
            return AllObjects.AsReadOnly();
        }


        #region Overrides

        /// <summary>
        /// Produces text of the form "Workload:" followed by Name, so DMIceStormGt1 gives
        /// "Workload:IceStormGt1". UiName and the resource code play no part. Two entries would
        /// print the same only if their Names matched, which no declared pair does.
        /// </summary>
        public override string ToString()
        {
            return "Workload:" + Name;
        }

        #endregion
    }
}

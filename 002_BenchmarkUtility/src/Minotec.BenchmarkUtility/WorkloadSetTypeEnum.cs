/*
 * Defines a fixed set of workload types as static instances of a class with a private constructor,
 * so new entries come only from these fields. Each constructor appends its instance to a static
 * list as the fields initialize in text order, and GetAll exposes that list read-only;
 * WorkloadSetTypeUtil builds its lookup tables from it. An entry always has a key name and a
 * display name. The longer form also has an image file, minimum and maximum run-time estimates and
 * a version string, and the run-time text shown to users is derived from the two estimates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Minotec.BenchmarkUtility
{
    public class WorkloadSetTypeEnum : WorkloadSetType
    {
        /// <summary>
        /// Version strings handed to the entries below. These fields and AllObjects sit above the
        /// entries because static initializers run in text order. If they were moved below, the
        /// entries would capture null versions, and the constructors would add to a null list and
        /// throw.
        /// </summary>
        private static string oldVersion = "1.2.0";
        private static string newVersion = "2.0.0";

        /// <summary>
        /// Registration list in declaration order, starting with Unknown. GetAll wraps this live
        /// list rather than copying it.
        /// </summary>
        private static List<WorkloadSetTypeEnum> AllObjects = new List<WorkloadSetTypeEnum>();

        /// <summary>
        /// Placeholder with an empty name and empty display name, and with no image, estimates or
        /// version. WorkloadSetTypeUtil files it under the empty-string key in both its name
        /// tables.
        /// </summary>
        public static readonly WorkloadSetTypeEnum Unknown = new WorkloadSetTypeEnum("", "");

        /// <summary>
        /// The entries from here through the FireStrike group use the two-argument constructor. For
        /// them UiImage and Version stay null, both estimates are 0, and UiRunTimeEstimate reads
        /// "0".
        /// </summary>
        public static readonly WorkloadSetTypeEnum DmCloudGateGt1 = new WorkloadSetTypeEnum("CloudGateGt1", "CloudGate Gt1");
        public static readonly WorkloadSetTypeEnum DmCloudGateGt2 = new WorkloadSetTypeEnum("CloudGateGt2", "CloudGate Gt2");
        public static readonly WorkloadSetTypeEnum DmCloudGatePhysics = new WorkloadSetTypeEnum("CloudGatePhysics", "CloudGate Physics");
        public static readonly WorkloadSetTypeEnum DmCloudGateDemo = new WorkloadSetTypeEnum("CloudGateDemo", "CloudGate Demo");

        public static readonly WorkloadSetTypeEnum DmIceStormGt1 = new WorkloadSetTypeEnum("IceStormGt1", "IceStorm Gt1");
        public static readonly WorkloadSetTypeEnum DmIceStormGt2 = new WorkloadSetTypeEnum("IceStormGt2", "IceStorm Gt2");
        public static readonly WorkloadSetTypeEnum DmIceStormPhysics = new WorkloadSetTypeEnum("IceStormPhysics", "IceStorm Physics");
        public static readonly WorkloadSetTypeEnum DmIceStormDemo = new WorkloadSetTypeEnum("IceStormDemo", "IceStorm Demo");

        /// <summary>
        /// The X and U variants are separate entries with their own keys and display names. Nothing
        /// in this class links them to the base IceStorm entries.
        /// </summary>
        public static readonly WorkloadSetTypeEnum DmIceStormGt1X = new WorkloadSetTypeEnum("IceStormGt1X", "IceStorm Gt1X");
        public static readonly WorkloadSetTypeEnum DmIceStormGt2X = new WorkloadSetTypeEnum("IceStormGt2X", "IceStorm Gt2X");
        public static readonly WorkloadSetTypeEnum DmIceStormPhysicsX = new WorkloadSetTypeEnum("IceStormPhysicsX", "IceStorm PhysicsX");
        public static readonly WorkloadSetTypeEnum DmIceStormDemoX = new WorkloadSetTypeEnum("IceStormDemoX", "IceStorm DemoX");

        public static readonly WorkloadSetTypeEnum DmIceStormGt1U = new WorkloadSetTypeEnum("IceStormGt1U", "IceStorm Gt1U");
        public static readonly WorkloadSetTypeEnum DmIceStormGt2U = new WorkloadSetTypeEnum("IceStormGt2U", "IceStorm Gt2U");
        public static readonly WorkloadSetTypeEnum DmIceStormPhysicsU = new WorkloadSetTypeEnum("IceStormPhysicsU", "IceStorm PhysicsU");
        public static readonly WorkloadSetTypeEnum DmIceStormDemoU = new WorkloadSetTypeEnum("IceStormDemoU", "IceStorm DemoU");

        public static readonly WorkloadSetTypeEnum DmFireStrikeGt1P = new WorkloadSetTypeEnum("FireStrikeGt1P", "FireStrike Gt1P");
        public static readonly WorkloadSetTypeEnum DmFireStrikeGt2P = new WorkloadSetTypeEnum("FireStrikeGt2P", "FireStrike Gt2P");
        public static readonly WorkloadSetTypeEnum DmFireStrikePhysicsP = new WorkloadSetTypeEnum("FireStrikePhysicsP", "FireStrike PhysicsP");
        public static readonly WorkloadSetTypeEnum DmFireStrikeCombinedP = new WorkloadSetTypeEnum("FireStrikeCombinedP", "FireStrike CombinedP");
        public static readonly WorkloadSetTypeEnum DmFireStrikeDemoP = new WorkloadSetTypeEnum("FireStrikeDemoP", "FireStrike DemoP");

        public static readonly WorkloadSetTypeEnum DmFireStrikeGt1X = new WorkloadSetTypeEnum("FireStrikeGt1X", "FireStrike Gt1X");
        public static readonly WorkloadSetTypeEnum DmFireStrikeGt2X = new WorkloadSetTypeEnum("FireStrikeGt2X", "FireStrike Gt2X");
        public static readonly WorkloadSetTypeEnum DmFireStrikePhysicsX = new WorkloadSetTypeEnum("FireStrikePhysicsX", "FireStrike PhysicsX");
        public static readonly WorkloadSetTypeEnum DmFireStrikeCombinedX = new WorkloadSetTypeEnum("FireStrikeCombinedX", "FireStrike CombinedX");
        public static readonly WorkloadSetTypeEnum DmFireStrikeDemoX = new WorkloadSetTypeEnum("FireStrikeDemoX", "FireStrike DemoX");

        /// <summary>
        /// From here on, entries use the full constructor with an image, estimates and a version.
        /// With 60 and 120 the display text is "1 - 2". The version is oldVersion unless an entry
        /// passes newVersion.
        /// </summary>
        public static readonly WorkloadSetTypeEnum Pcm8TheWebJunglePin = new WorkloadSetTypeEnum("Pcm8TheWebJunglePin", "Web Browsing - JunglePin", "Y.jpg",  60, 120, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8TheWebAmazonia = new WorkloadSetTypeEnum("Pcm8TheWebAmazonia", "Web Browsing - Amazonia", "Y1.jpg",  60, 120, oldVersion);

        public static readonly WorkloadSetTypeEnum Pcm8Writing = new WorkloadSetTypeEnum("Pcm8Writing", "Writing", "Y2.jpg", 180, 240, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8VideoToGo720p = new WorkloadSetTypeEnum("Pcm8VideoToGo720p", "Video To Go part 1", "D.jpg", 60, 120, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8VideoToGo1080p = new WorkloadSetTypeEnum("Pcm8VideoToGo1080p", "Video To Go part 2", "E.jpg", 60, 120, oldVersion);
        /// <summary>
        /// Unequal estimates of 60 and 90 give "1 - 1.5", because the division by 60 is done in
        /// double.
        /// </summary>
        public static readonly WorkloadSetTypeEnum Pcm8MusicToGo = new WorkloadSetTypeEnum("Pcm8MusicToGo", "Music To Go", "F.jpg", 60, 90, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8CasualGaming = new WorkloadSetTypeEnum("Pcm8CasualGaming", "Casual Gaming", "G.jpg", 60, 120, oldVersion);

        public static readonly WorkloadSetTypeEnum Pcm8InteractivePhotoEditing = new WorkloadSetTypeEnum("Pcm8InteractivePhotoEditing", "Photo Editing", "H.jpg", 60, 120, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8BatchPhotoEditing = new WorkloadSetTypeEnum("Pcm8BatchPhotoEditing", "Batch Photo Editing", "I.jpg", 60, 120, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8BatchVideoEditing1 = new WorkloadSetTypeEnum("Pcm8BatchVideoEditing1", "Video Editing part 1", "J.jpg", 60, 120, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8BatchVideoEditing2 = new WorkloadSetTypeEnum("Pcm8BatchVideoEditing2", "Video Editing part 2", "K.jpg", 120, 180, oldVersion);

        public static readonly WorkloadSetTypeEnum Pcm8MainstreamGaming1 = new WorkloadSetTypeEnum("Pcm8MainstreamGaming1", "Mainstream Gaming part 1", "L.jpg", 60, 120, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8MainstreamGaming2 = new WorkloadSetTypeEnum("Pcm8MainstreamGaming2", "Mainstream Gaming part 2", "M.jpg", 60, 120, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8VideoChat = new WorkloadSetTypeEnum("Pcm8VideoChat", "Video Chat encoding", "N.jpg",  60, 120, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8VideoGroupChat = new WorkloadSetTypeEnum("Pcm8VideoGroupChat", "Video Group Chat", "P.jpg",  60, 120, oldVersion);


        /// <summary>
        /// Newer counterparts of the two video chat entries. They reuse the same image files but
        /// have distinct key and display names and carry newVersion, so both generations appear in
        /// the lookup tables side by side.
        /// </summary>
        public static readonly WorkloadSetTypeEnum Pcm85VideoChat = new WorkloadSetTypeEnum("Pcm85VideoChat", "Video Chat encoding v2", "N.jpg", 60, 120, newVersion);
        public static readonly WorkloadSetTypeEnum Pcm85VideoGroupChat = new WorkloadSetTypeEnum("Pcm85VideoGroupChat", "Video Group Chat v2", "P.jpg", 60, 120, newVersion);

        public static readonly WorkloadSetTypeEnum Pcm8StorageWorldOfWarcraft = new WorkloadSetTypeEnum("Pcm8StorageWorldOfWarcraft", "Storage - World of Warcraft", "S1.jpg",  60, 180, oldVersion);
        /// <summary>
        /// Estimates of 300 and 480 divide evenly and give "5 - 8".
        /// </summary>
        public static readonly WorkloadSetTypeEnum Pcm8StorageBattlefield3 = new WorkloadSetTypeEnum("Pcm8StorageBattlefield3", "Storage - Battlefield 3", "S2.jpg",  300, 480, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8StorageAdobePhotoshopLight = new WorkloadSetTypeEnum("Pcm8StorageAdobePhotoshopLight", "Storage - Adobe Photoshop light", "S3.jpg",  180, 300, oldVersion);
        /// <summary>
        /// 350 does not divide evenly by 60, so the text begins with a long fraction, 5.8333...,
        /// followed by " - 10".
        /// </summary>
        public static readonly WorkloadSetTypeEnum Pcm8StorageAdobePhotoshopHeavy = new WorkloadSetTypeEnum("Pcm8StorageAdobePhotoshopHeavy", "Storage - Adobe Photoshop heavy", "T.jpg",  350, 600, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8StorageAdobeInDesign = new WorkloadSetTypeEnum("Pcm8StorageAdobeInDesign", "Storage - Adobe InDesign", "T1.jpg",  120, 240, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8StorageAdobeAfterEffects = new WorkloadSetTypeEnum("Pcm8StorageAdobeAfterEffects", "Storage - Adobe After Effects", "T2.jpg",  120, 240, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8StorageAdobeIllustrator = new WorkloadSetTypeEnum("Pcm8StorageAdobeIllustrator", "Storage - Adobe Illustrator", "T3.jpg",  120, 240, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8StorageMicrosoftWord = new WorkloadSetTypeEnum("Pcm8StorageMicrosoftWord", "Storage - Microsoft Word", "U.jpg",  60, 120, oldVersion);
        /// <summary>
        /// Estimates of 30 and 60 give "0.5 - 1", a fractional lower bound.
        /// </summary>
        public static readonly WorkloadSetTypeEnum Pcm8StorageMicrosoftExcel = new WorkloadSetTypeEnum("Pcm8StorageMicrosoftExcel", "Storage - Microsoft Excel", "V.jpg",  30, 60, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8StorageMicrosoftPowerPoint = new WorkloadSetTypeEnum("Pcm8StorageMicrosoftPowerPoint", "Storage - Microsoft PowerPoint", "V1.jpg",  30, 60, oldVersion);
        /// <summary>
        /// Both estimates are 0, so UiRunTimeEstimate takes the equal branch and shows "0", the
        /// same as the two-argument entries.
        /// </summary>
        public static readonly WorkloadSetTypeEnum Pcm8ExpandedStorageConsistency = new WorkloadSetTypeEnum("Pcm8ExpandedStorageConsistency", "Expanded Storage - Consistency", "V2.jpg",  0, 0, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8ExpandedStorageAdaptivity = new WorkloadSetTypeEnum("Pcm8ExpandedStorageAdaptivity", "Expanded Storage - Adaptivity (placeholder workload)", "V3.jpg",  0, 0, oldVersion);

        public static readonly WorkloadSetTypeEnum Pcm85StorageConsistency = new WorkloadSetTypeEnum("Pcm85StorageConsistency", "Storage Consistency", "V2.jpg", 0, 0, newVersion);
        public static readonly WorkloadSetTypeEnum Pcm85StorageAdaptivity = new WorkloadSetTypeEnum("Pcm85StorageAdaptivity", "Storage Adaptivity", "V3.jpg", 0, 0, newVersion);

        public static readonly WorkloadSetTypeEnum Pcm8AdobePhotoshopLight = new WorkloadSetTypeEnum("Pcm8AdobePhotoshopLight", "Adobe Photoshop light", "W.jpg",   120, 180, oldVersion);
        /// <summary>
        /// Equal estimates of 300 take the single-value branch and show "5" rather than a range.
        /// </summary>
        public static readonly WorkloadSetTypeEnum Pcm8AdobePhotoshopHeavy = new WorkloadSetTypeEnum("Pcm8AdobePhotoshopHeavy", "Adobe Photoshop heavy", "W1.jpg",  300, 300, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8AdobeInDesign = new WorkloadSetTypeEnum("Pcm8AdobeInDesign", "Adobe InDesign", "W2.jpg",  120, 180, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8AdobeAfterEffects = new WorkloadSetTypeEnum("Pcm8AdobeAfterEffects", "Adobe After Effects", "W3.jpg",  120, 180, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8AdobeIllustrator = new WorkloadSetTypeEnum("Pcm8AdobeIllustrator", "Adobe Illustrator", "X.jpg",  120, 180, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8MicrosoftWord = new WorkloadSetTypeEnum("Pcm8MicrosoftWord", "Microsoft Word", "X1.jpg",  120, 180, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8MicrosoftExcel = new WorkloadSetTypeEnum("Pcm8MicrosoftExcel", "Microsoft Excel", "X2.jpg",  30, 120, oldVersion);
        public static readonly WorkloadSetTypeEnum Pcm8MicrosoftPowerPoint = new WorkloadSetTypeEnum("Pcm8MicrosoftPowerPoint", "Microsoft PowerPoint", "X3.jpg",  60, 120, oldVersion);

        /// <summary>
        /// Several entries share image files such as this one. Only UiName, Name and the OpenCL
        /// base names are used as lookup keys in this code, so sharing an image is harmless.
        /// </summary>
        public static readonly WorkloadSetTypeEnum Pcm85LibreOfficeCalc = new WorkloadSetTypeEnum("Pcm85LibreOfficeCalc", "LibreOffice Calc", "X2.jpg", 120, 240, newVersion);
        
        public static readonly WorkloadSetTypeEnum Pcm85Tesseract = new WorkloadSetTypeEnum("Pcm85Tesseract", "Tesseract OCR", "X2.jpg", 120, 240, newVersion);
        
        public static readonly WorkloadSetTypeEnum Pcm85AdvancedPhotoEditing1 = new WorkloadSetTypeEnum("Pcm85AdvancedPhotoEditing1", "Advanced Photo Editing part 1", "K.jpg", 120, 180, newVersion);
        public static readonly WorkloadSetTypeEnum Pcm85AdvancedPhotoEditing2 = new WorkloadSetTypeEnum("Pcm85AdvancedPhotoEditing2", "Advanced Photo Editing part 2", "K.jpg", 120, 180, newVersion);

        public static readonly WorkloadSetTypeEnum Pcm85VideoEditing4k1 = new WorkloadSetTypeEnum("Pcm85VideoEditing4k1", "Video Editing 4k part 1", "J.jpg", 60, 120, newVersion);
        public static readonly WorkloadSetTypeEnum Pcm85VideoEditing4k2 = new WorkloadSetTypeEnum("Pcm85VideoEditing4k2", "Video Editing 4k part 2", "K.jpg", 120, 180, newVersion);


        /// <summary>
        /// Per-instance data fixed at construction. The short constructor leaves uiImage and
        /// version null and both estimates 0.
        /// </summary>
        private readonly string uiName;
        private readonly String uiImage;
        private readonly string name;
        private readonly string version;
        private readonly double minRunTimeEstimate;
        private readonly double maxRunTimeEstimate;

        /// <summary>
        /// Short form for entries without an image, estimates or version. Registration happens
        /// inside the constructor, so each static field creates and records its instance in one
        /// step.
        /// </summary>
        private WorkloadSetTypeEnum(string name, string uiName)
        {
            this.uiName = uiName;
            this.name = name;
            AllObjects.Add(this);
        }

        /// <summary>
        /// Full form. The parameter order puts the two estimates before the version, minimum first
        /// and then maximum, so callers must pass them in that order.
        /// </summary>
        private WorkloadSetTypeEnum(string name, string uiName, string uiImage, double minRuntimeEstimate, double maxRuntimeEstimate, string version)
        {
            this.name = name;
            this.uiName = uiName;
            this.uiImage = uiImage;
            this.minRunTimeEstimate = minRuntimeEstimate;
            this.maxRunTimeEstimate = maxRuntimeEstimate;
            this.version = version;
            AllObjects.Add(this);
        }

        /// <summary>
        /// Display text built from the estimates divided by 60: a single number when both are
        /// equal, otherwise a "min - max" range. The division is in double, so uneven values show
        /// fractions. double.ToString uses the current culture, so the decimal separator can differ
        /// between machines.
        /// </summary>
        public string UiRunTimeEstimate
        {
            get
            {
                if (this.minRunTimeEstimate == this.maxRunTimeEstimate)
                {
                    return (this.minRunTimeEstimate/60).ToString();
                }
                else
                {
                    return (this.minRunTimeEstimate/60).ToString() +  " - " + (this.maxRunTimeEstimate / 60).ToString();
                }
            }
        }

        public string UiName
        {
            get { return uiName; }
        }

        public String UiImage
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

        public string Name
        {
            get { return name; }
        }

        public string Version
        {
            get { return version; }
        }

        /// <summary>
        /// Always false here; the OpenCL entries in WorkloadSetTypeOpenClOff return true instead.
        /// </summary>
        public bool IsOpenClDetect
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Read-only wrapper over the live registration list, in declaration order. Callers cannot
        /// add or remove entries through it.
        /// </summary>
        public static ReadOnlyCollection<WorkloadSetTypeEnum> GetAll()
        {
            return AllObjects.AsReadOnly();
        }

        /// <summary>
        /// Returns the key name behind the type label, e.g. "WorkloadSetTypeEnum:Pcm8Writing". For
        /// Unknown it is the label and colon alone.
        /// </summary>
        public override string ToString()
        {
            return "WorkloadSetTypeEnum:" + Name;
        }

        /// <summary>
        /// Returns the instance itself, because these entries have no separate root type.
        /// </summary>
        public WorkloadSetType RootType
        {
            get { return this; }
        }
    }

}

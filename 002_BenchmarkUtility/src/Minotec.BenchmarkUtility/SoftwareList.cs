using System;
using System.Collections.Generic;
using System.Collections;
using System.Management;
using System.Text.RegularExpressions;

namespace Minotec.BenchmarkUtility {
/// <summary>
/// List installed software on the system.
/// </summary>
internal class SoftwareList {

    /// <summary>
    /// Only the static members are meant for use.
    /// </summary>
    private SoftwareList() {}

    /// <summary>
    /// Lists all installed software on the current system using and performing
    /// a query using WMI to HKLM\Software\Microsoft\Windows\CurrentVersion.
    /// Software is listed using short name and version.
    /// </summary>
    /// <remarks>
    /// Using 'Win32_Product' may have the side effect of initiating a consistency check
    /// of installed software which means that a Windows Installer reconfiguration will
    /// be detected, and program components that should be locally installed are installed.
    ///
    /// See http://msdn.microsoft.com/library/default.asp?url=/library/en-us/msi/setup/win32_product.asp
    /// </remarks>
    public static IEnumerable<Software> GetInstalledSoftware() {
        // ".*" matches every name.
        return GetInstalledSoftware(".*");
    }

    /// <summary>
    /// Lists all installed software that are matching the supplied regex on the current
    /// system using and performing a query using WMI to 
    /// HKLM\Software\Microsoft\Windows\CurrentVersion.
    /// Software is listed using short name and version.
    /// </summary>
    /// <remarks>
    /// Using 'Win32_Product' may have the side effect of initiating a consistency check
    /// of installed software which means that a Windows Installer reconfiguration will
    /// be detected, and program components that should be locally installed are installed.
    ///
    /// See http://msdn.microsoft.com/library/default.asp?url=/library/en-us/msi/setup/win32_product.asp
    /// </remarks>    
    public static IEnumerable<Software> GetInstalledSoftware(string nameRegex) {
        IList<Software> list = new List<Software>();
        try {
            ConnectionOptions options = new ConnectionOptions();
            ManagementScope ms = new ManagementScope(@"\\localhost", options);
            ObjectQuery objectQuery = new ObjectQuery("select * from Win32_Product");
            using (ManagementObjectSearcher searcher =
                new ManagementObjectSearcher(ms, objectQuery))
            using (ManagementObjectCollection objectCollection =
                searcher.Get()) {
                // Built inside the try, so an invalid pattern gives an empty list instead of an
                // exception. IsMatch is not anchored: the pattern may match anywhere in the name.
                Regex r = new Regex(nameRegex);
                foreach (ManagementObject obj in objectCollection) {
                    using (obj) {
                        try {
                            // A null name makes IsMatch throw; the inner catch skips that product
                            // and the listing goes on.
                            string name = (obj["Name"] as string);
                            if (r.IsMatch(name)) {
                                list.Add(new Software(name, 
                                    (obj["Version"]) as string));
                            }
                        } catch (Exception) {}
                    }
                }
            }
        } catch (Exception) {}
        // Never throws. On a failure midway the list holds the products matched before it.
        return list;
    }

    public struct Software {

        public Software(string name, string version) {
            this.Name = name;
            this.Version = version;
        }

        public readonly string Name;
        /// <summary>
        /// May be null when the product reports no version.
        /// </summary>
        public readonly string Version;
    }

}

}

using System;
using System.Runtime;

namespace Minotec.BenchmarkUtility
{
	/// <summary>
	/// SystemInfo interface
	/// </summary>
	public interface ISystemInfo
	{
		// Base API
		
		/// <summary>
		/// Initialize SystemInfo library, check versions, validate license.
		/// </summary>
		void Init();
		/// <summary>
		/// Deinitialize SystemInfo library, free all system resources.
		/// </summary>
		void Deinit();
		/// <summary>
		/// Run SystemInfo collect to check system. This is a blocking call, 
		/// call Collecting to wait while the data collection is ongoing.
		/// </summary>
		void Collect();
		/// <summary>
		/// Test if collection is ongoing.
		/// </summary>
		bool Collecting { get; } 
		/// <summary>
		/// Get XML of the system information data.
		/// </summary>
		/// <returns>XML as string.</returns>
		/// @deprecated
		string GetXML();
		/// <summary>
		/// Get styled XML of the system information data.
		/// </summary>
		/// <returns>XML as string.</returns>
		string GetStyledXML(string style);
		/// <summary>
		/// Get raw UTF8 encoded XML of the system information data.
		/// </summary>
		/// <returns>XML as UTF8 encoded bytearray.</returns>
		byte[] GetUTF8XML();
		/// <summary>
		/// Get custom GUID string generated for this system.
		/// </summary>
		/// <returns>GUID for the system, formated according to Microsoft guidgen tool "Registry Format".</returns>
		string GetGuid();
		
		// More specific APIs
		
		/// <summary>
		/// Get system CPU (processor) name.
		/// </summary>
		/// <returns>CPU name string.</returns>
		string GetCPUName();
		/// <summary>
		/// Get system CPU (processor) vendor.
		/// </summary>
		/// <returns>Vendor name string.</returns>
		string GetCPUVendor();
		/// <summary>
		/// Get system active GPU name. Reports the first adapter detected.
		/// </summary>
		/// <returns>GPU name string, or N/A.</returns>
		string GetGPUName();
		/// <summary>
		/// Get the number of installed GPUs.
		/// </summary>
		/// <returns>GPU onunt. Zero or higher.</returns>
		int GetMultiGPUCount();
		/// <summary>
		/// Get system operating system name string.
		/// </summary>
		/// <returns>OS name string.</returns>
		string GetOperatingSystem();
		/// <summary>
		/// Get system memory size.
		/// </summary>
		/// <returns>Memory size in kilobytes (KiB).</returns>
		ulong GetMemory();

		/// <summary>
		/// Get system storage information.
		/// </summary>
		/// <returns>Storage information as XML.</returns>
		string GetStorageInfo();
		
		// Clock APIs
		
		/// <summary>
		/// Get CPU clock rate at TurboBoost.
		/// </summary>
		/// <returns>Clock rate in Mhz.</returns>
		ulong GetCPUMaxClock();
		/// <summary>
		/// Get CPU clock rate at idle.
		/// </summary>
		/// <returns>Clock rate in Mhz.</returns>
		ulong GetCPUIdleClock();
		/// <summary>
		/// Get GPU core clock rate.
		/// </summary>
		/// <returns>Clock rate in Mhz.</returns>
		ulong GetGPUEngineClock();
		/// <summary>
		/// Get GPU memory clock rate.
		/// </summary>
		/// <returns>Clock rate in Mhz.</returns>
		ulong GetGPUMemoryClock();
		/// <summary>
		/// Update CPU speed readings.
		/// </summary>
		void UpdateCPU();
		/// <summary>
		/// Update GPU readings.
		/// </summary>
		void UpdateGPU();
		/// <summary>
		/// Update visible applications.
		/// </summary>
		void UpdateApplications();
		/// <summary>
		/// Update running processes.
		/// </summary>
		void UpdateProcesses();
		
		// Monitoring
		
		/// <summary>
		/// Start monitoring.
		/// </summary>
		/// <param name="interval">Monitoring interval in milliseconds.</param>
		void BeginMonitoring (Int32 interval);
		/// <summary>
		/// Pause / resume monitoring.
		/// </summary>
		/// <param name="pause">Pause state.</param>
		void PauseMonitoring (bool pause);
		/// <summary>
		/// Leave marker for monitoring data.
		/// </summary>
		/// <param name="id">Monitoring ID.</param>
		void MonitoringMark (Int64 id);
		/// <summary>
		/// Stop monitoring.
		/// </summary>
		void EndMonitoring();

		// Version
		
		/// <summary>
		/// Returns SystemInfo XML version for compatibility checking.
		/// </summary>
		/// <returns>XML version as String.</returns>
		string GetXMLVersion();
		/// <summary>
		/// Returns SystemInfo software version.
		/// </summary>
		/// <returns>Version in format Major.Minor.Build.Patch</returns>
		string GetBinaryVersion();
	}
}

namespace dalvatro 
{
    using System;
    using System.Security;
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// TypeIdentifier with ComImport marks this as an embedded interop type. The runtime matches it
    /// to other definitions by this identifier and name, so both must stay equal to the Guid
    /// attribute and the COM type.
    /// </summary>
    [TypeIdentifier("93382a45-8441-4a42-be09-95c7d0550b94", "dalvatro.IMinotecSystemInfo2")]
    [ComImport()]
	[Guid("93382A45-8441-4A42-BE09-95C7D0550B94")]
    public interface IMinotecSystemInfo2
    {

        /// <summary>
        /// Interop calls go through the COM vtable in declaration order, so methods here must not
        /// be reordered, added or removed. DispId serves only late-bound calls.
        /// </summary>
        [DispId(1)]
        void collect([In, MarshalAs(UnmanagedType.BStr)] string key);

        [DispId(2)]
        void getXML([Out, MarshalAs(UnmanagedType.BStr)] out string xml);

        [DispId(3)]
        void getXMLStyled([Out, MarshalAs(UnmanagedType.BStr)] out string xml, [In, MarshalAs(UnmanagedType.BStr)] string style);
    }

    /// <summary>
    /// This interface has the same GUID as IMinotecSystemInfo2 and no members of its own, so a
    /// QueryInterface for either asks the COM object for the same interface.
    /// </summary>
    [TypeIdentifier("93382a45-8441-4a42-be09-95c7d0550b94", "dalvatro.MinotecSystemInfo")]
    [ComImport()]
	[Guid("93382A45-8441-4A42-BE09-95C7D0550B94")]
    public interface MinotecSystemInfo : IMinotecSystemInfo2
    {
    }

    /// <summary>
    /// collect here takes no key, unlike IMinotecSystemInfo2.collect.
    /// </summary>
    [TypeIdentifier("cd1ed9e7-56fb-4c95-996c-cc86df51165b", "dalvatro.IMinotecSystemInfo3")]
    [ComImport()]
	[Guid("CD1ED9E7-56FB-4C95-996C-CC86DF51165B")]
    public interface IMinotecSystemInfo3
    {

        [DispId(1)]
        void collect();

        /// <summary>
        /// The byte array has no MarshalAs, so default COM array marshaling applies, which is a
        /// SAFEARRAY.
        /// </summary>
        [DispId(2)]
        void getUTF8XML(out byte[] xml);

        [DispId(3)]
        void getGuid([Out, MarshalAs(UnmanagedType.BStr)] out string guid);
    }
    
    [TypeIdentifier("ca02ed4b-bcca-4800-9167-e209d65b0dd4", "dalvatro.IMinotecSystemInfoLegacyQuery")]
    [ComImport()]
	[Guid("CA02ED4B-BCCA-4800-9167-E209D65B0DD4")]
    public interface IMinotecSystemInfoLegacyQuery
    {
        
        /// <summary>
        /// ISystemInfo.GetCPUMaxClock and GetCPUIdleClock take no arguments, so whoever implements
        /// them must supply the update and core bytes.
        /// </summary>
        [DispId(1)]
        void getCPUMaxClock([In] byte update, [In] byte core, out ulong clock);
    
        [DispId(2)]
        void getCPUIdleClock([In] byte update, [In] byte core, out ulong clock);
        
        [DispId(3)]
        void getGPUEngineClock([In] byte core, out ulong clock);
        
        [DispId(4)]
        void getGPUMemoryClock([In] byte core, out ulong clock);
        
        [DispId(5)]
        void updateCPU();
        
        [DispId(6)]
        void updateGPU();
        
        [DispId(7)]
        void updateApplications();
        
        [DispId(8)]
        void updateProcesses();
    }
    
    [TypeIdentifier("0b5e3ed6-812f-42a3-ae6e-2831bc73869a", "dalvatro.IMinotecSystemInfoMonitoring")]
    [ComImport()]
	[Guid("0B5E3ED6-812F-42A3-AE6E-2831BC73869A")]
    public interface IMinotecSystemInfoMonitoring
    {

        /// <summary>
        /// The interval is in milliseconds, as for ISystemInfo.BeginMonitoring, and is an Int32 on
        /// both sides.
        /// </summary>
        [DispId(1)]
        void beginMonitoring([In] int interval);

        [DispId(2)]
        void endMonitoring();

        /// <summary>
        /// The pause flag crosses as a byte while ISystemInfo.PauseMonitoring takes a bool, so
        /// callers must convert.
        /// </summary>
        [DispId(3)]
        void pauseMonitoring([In] byte paused);

        /// <summary>
        /// The id is Int64 on both sides, so marker ids pass through unchanged.
        /// </summary>
        [DispId(4)]
        void monitoringMark([In] long id);
    }
    
    [TypeIdentifier("529eee5b-86c5-4db1-a27e-bc2633bec7d2", "dalvatro.IMinotecSystemInfoMultiGPU")]
    [ComImport()]
	[Guid("529EEE5B-86C5-4DB1-A27E-BC2633BEC7D2")]
    public interface IMinotecSystemInfoMultiGPU
    {
        /// <summary>
        /// The count is unsigned here but ISystemInfo.GetMultiGPUCount returns int, whose
        /// documented range is zero or higher.
        /// </summary>
        [DispId(1)]
        void getMultiGPUCount(out uint count);
    }

    [TypeIdentifier("5722db8f-81cd-4b90-88f3-c21b90654226", "dalvatro.IMinotecSystemInfoQuery")]
    [ComImport()]
	[Guid("5722DB8F-81CD-4B90-88F3-C21B90654226")]
    public interface IMinotecSystemInfoQuery
    {
        
    
        [DispId(1)]
        void getCPUName([Out, MarshalAs(UnmanagedType.BStr)] out string name);
    
        [DispId(2)]
        void getCPUVendor([Out, MarshalAs(UnmanagedType.BStr)] out string vendor);
        
        [DispId(3)]
        void getGPUName([Out, MarshalAs(UnmanagedType.BStr)] out string card);

        [DispId(4)]
        void getOS([Out, MarshalAs(UnmanagedType.BStr)] out string os);
        
        /// <summary>
        /// ISystemInfo documents this value in kilobytes.
        /// </summary>
        [DispId(5)]
        void getMemory(out ulong memory);
    }

    [TypeIdentifier("a9fe1eb5-8d0a-46d3-b6fe-72fe98f92444", "dalvatro.IMinotecSystemInfoQueryStorage")]
    [ComImport()]
	[Guid("A9FE1EB5-8D0A-46D3-B6FE-72FE98F92444")]
    public interface IMinotecSystemInfoQueryStorage
    {
        [DispId(1)]
        void getStorageInfo([Out, MarshalAs(UnmanagedType.BStr)] out string xml);
    }
    
    [TypeIdentifier("9a0ed57e-d4f6-4ee7-9b82-35140cd4b2a4", "dalvatro.IMinotecSystemInfoVersion")]
    [ComImport()]
	[Guid("9A0ED57E-D4F6-4EE7-9B82-35140CD4B2A4")]
    public interface IMinotecSystemInfoVersion
    {

        [DispId(1)]
        void getXMLVersion([Out, MarshalAs(UnmanagedType.BStr)] out string versionstr);

        [DispId(2)]
        void getBinVersion([Out, MarshalAs(UnmanagedType.BStr)] out string versionstr);
    }
}

using System;

namespace Minotec.BenchmarkUtility
{
	/// <summary>
	/// Return codes the workload can give back to Runner to indicate failure
	/// conditions.
	/// </summary>
	public enum StatusCode
	{
		/// <summary>All ok.</summary>
		OK = 0,
		/// <summary>Failed performing workload Single_Init</summary>
		SingleInitFail = 100,
		/// <summary>Failed performing workload Init</summary>
		InitFail = 200,
		/// <summary>Failed performing workload Workload</summary>
		WorkFail = 300,
		/// <summary>Workload was cancelled by user</summary>
		Cancel = 1000,
		/// <summary>Battery ran out of power while performing workload</summary>
		BatteryDepleted = 400,
		/// <summary>Workload was disabled</summary>
		Disabled = 2000,
	}

	/// <summary>
	/// States used by Workload to indicate states between Runner and workloads
	/// executed in separate processes (BrokerServer)
	/// </summary>
	public enum WorkloadResponseCode : long
	{
		/// <summary>
		/// Zero is the default for this enum, so an unset code reads as Unknown. Codes are grouped
		/// by hundreds per phase: 100 SingleInit, 200 Init, 300 Work, 400 Deinit. The last digit is
		/// not uniform across phases, for example DeinitError is 402 while WorkCancel is 302.
		/// </summary>
		Unknown				= 0,

		// Responses from ConsoleIterface
		/// <summary>Interproc communication started</summary>
		Ready					= 1,
		/// <summary>Unresponsive, clueless</summary>
		NoResponse				= 2,
		/// <summary>Process unexpectedly exited</summary>
		ProcessExited			= 3,

		// Single_Init
		SingleInitBegin			= 100,
		SingleInitOK			= 101,
		SingleInitCancel		= 102,
		SingleInitError			= 103,

		// Init
		InitBegin				= 200,
		InitOK					= 201,
		InitCancel				= 202,
		InitError				= 203,

		// Work
		WorkBegin				= 300,
		WorkOK					= 301,
		WorkCancel				= 302,
		WorkError				= 303,
		WorkExtra				= 304,
		/// <summary>
		/// The numbers overlap with StatusCode: 400 here is DeinitBegin but
		/// StatusCode.BatteryDepleted there, so don't cast between the two enums.
		/// </summary>
		WorkBatteryDepleted		= 305,

		// Deinit
		DeinitBegin				= 400,
		DeinitOK				= 401,
		DeinitError				= 402,

		// MonitorName
		Status					= 500,
		StatusFail				= 501,

		// GetResult
		ResultBegin				= 700,
		ResultLine				= 701,
		ResultEnd				= 702,
		ResultFail				= 703,

		// KeepAlive
		WatchdogOK				= 800,
		WatchdogFailed			= 801,
		
		// SetSetting
		SettingsOK				= 900,
		SettingsError			= 901,

		// Control actions
		/// <summary>Process exit was successful</summary>
		ExitOK					= 1000,

	}

	/// <summary>
	/// WorkloadState signifies the state which a Workload object is currently in.
	/// These states are used by BrokerServer to control the workload it's running.
	/// </summary>
	public enum WorkloadState
	{
		/// <summary>Workload is free and waiting for external action</summary>
		Idle,
		/// <summary>Settings are being set</summary>
		Settings,
		/// <summary>Running Single-init</summary>
		SingleInit,
		/// <summary>Running Init</summary>
		Init, 
		/// <summary>Running Workload</summary>
		Work,
		/// <summary>Indicates workload entering WorkExtra from Work </summary>
		WorkExtra,
		/// <summary>Running Deinit</summary>
		Deinit,
		/// <summary>Exiting</summary>
		Exit
	}

	/// <summary>
	/// Workload's interface. BrokerServer uses these methods to control Workload
	/// while GUI ConsoleIterface uses these used to query the situation.
	/// </summary>
	public interface IWorkload
	{
		/// <summary>
		/// State changes are announced through StateChanged; the Wait methods block until the named
		/// state or until the timeout passes.
		/// </summary>
		WorkloadState State { get; }
		event WorkloadStateChangedHandler StateChanged;
		bool WaitForIdle(int timeout);
		bool WaitForWorkExtra(int timeout);
		WorkloadResponseCode GetLastError();
		/// <summary>
		/// Same code as the overload without out parameters, plus its message text.
		/// </summary>
		WorkloadResponseCode GetLastError(out string errorMessage);
		string Settings { set; }
		string Results { get; }
		void SingleInit();
		void Init();
		void Work();
		void Finish();
		void Deinit();
		void Cancel();
		void CleanUp();
	}

	public delegate void WorkloadStateChangedHandler(object sender, WorkloadStateChangedArgs args);
}

using System;
namespace Minotec.BenchmarkUtility
{
	/// <summary>
	/// Every Request method returns false on failure and leaves its out values at false, null or
	/// zero, so check the return value before using them. Note that RequestSetComplete reports "no
	/// url" as empty rather than null. RequestVerifyKey needs a non-null activationID, which only
	/// RequestActivateKey supplies, so a key is activated before it is verified. The Status methods
	/// return nothing, so the caller cannot see whether a status message failed.
	/// </summary>
	public interface IOnlineMessenger : IOnlineInteractor
	{
		/// <summary>
		/// Request application update status from Minotec server.
		/// </summary>
		/// <param name="benchmarkVersion">Benchmark version number, not null.</param>
		/// <param name="systemInfoVersion">SystemInfo version number, not null.</param>
		/// <param name="locale">Display locale string, f.ex "en-US" or "en-US,fi-FI", can be null.</param>
		/// <param name="updateAvailable">Update is available, "false" if operation fails.</param>
		/// <param name="uiMessage">Locale specific message for benchmark UI, null if operation fails.</param>
		/// <param name="url">URL where a new version is available, null of operation fails.</param>
		/// <param name="latestBenchmarkVersion">Latest benchmark version number in format "major.minor.build.patch", null if operation fails.</param>
		/// <param name="latestSystemInfoVersion">Latest systeminfo version number in format "major.minor.build.patch", null if operation fails.</param>
		/// <returns>True if positive response from server, false on error.</returns>
		bool RequestApplicationUpdate(string benchmarkVersion, string systemInfoVersion, string locale, out bool updateAvailable, out string uiMessage, out string url, out string latestBenchmarkVersion, out string latestSystemInfoVersion);
		/// <summary>
		/// Request to activate license key.
		/// </summary>
		/// <param name="key">License key, not null.</param>
		/// <param name="keyType">Type of the license key, not null.</param>
		/// <param name="benchmarkVersion">Benchmark version number, not null.</param>
		/// <param name="systemInfoVersion">SystemInfo version number, not null.</param>
		/// <param name="locale">Display locale string, f.ex "en-US" or "en-US,fi-FI", can be null.</param>
		/// <param name="isValid">Is the key valid? "false" if operation fails</param>
		/// <param name="activationID">Activation ID corresponding to the key, null if operation fails.</param>
		/// <param name="remainingActivations">Count of remaining activation attempts s left for this key. Zero if operation fails.</param>
		/// <param name="uiMessage">Locale specific message for benchmark UI, null if operation fails.</param>
		/// <param name="url">URL where the key can be found in the system, null if operation fails.</param>
		/// <returns>True if positive response from server, false on error.</returns>
		bool RequestActivateKey(string key, string keyType, string benchmarkVersion, string systemInfoVersion, string locale, out bool isValid, out string activationID, out int remainingActivations, out string uiMessage, out string url);
		/// <summary>
		/// Request to verify activated license key.
		/// </summary>
		/// <param name="key">License key, not null.</param>
		/// <param name="activationID">Activation ID corresponding to the key, not null.</param>
		/// <param name="benchmarkVersion">Benchmark version number, not null.</param>
		/// <param name="systemInfoVersion">SystemInfo version number, not null.</param>
		/// <param name="locale">Display locale string, f.ex "en-US" or "en-US,fi-FI", can be null.</param>
		/// <param name="isValid">Is the key valid? "false" if operation fails</param>
		/// <param name="remainingActivations">Count of remaining activation attempts s left for this key. Zero if operation fails.</param>
		/// <param name="uiMessage">Locale specific message for benchmark UI, null if operation fails.</param>
		/// <param name="url">URL where the key can be found in the system, null if operation fails.</param>
		/// <returns>True if positive response from server, false on error.</returns>
		bool RequestVerifyKey(string key, string activationID, string benchmarkVersion, string systemInfoVersion, string locale, out bool isValid, out int remainingActivations, out string uiMessage, out string url);
		/// <summary>
		/// Sends message to server that benchmark run has started.
		/// </summary>		
		/// <param name="benchmarkRunId">Benchmark run ID from result uploaded previously to server, not null.</param>
		/// <param name="benchmarkDefinition">Benchmark name which corresponds to the name of the .xml-file containing all relevant benchmark information.</param>
		void StatusBenchmarkBegin(string benchmarkRunId, string benchmarkDefinition);
		/// <summary>
		/// Sends message to server that benchmark run was completed successfully.
		/// </summary>
		/// <param name="benchmarkRunId">Benchmark run ID from result uploaded previously to server, not null.</param>
		void StatusBenchmarkComplete(string benchmarkRunId);
		/// <summary>
		/// Sends message to server that one set was run during CGPBenchmark run.
		/// </summary>
		/// <param name="benchmarkRunId">Benchmark run ID from result uploaded previously to server, not null.</param>
		/// <param name="set">Name of the set that was completed.</param>
		/// <param name="url">Url for this benchmark run if queryable from server, empty if not.</param>
		/// <returns>True when ready, false on error.</returns>
		bool RequestSetComplete(string benchmarkRunId, string set, out string url);
	}
}

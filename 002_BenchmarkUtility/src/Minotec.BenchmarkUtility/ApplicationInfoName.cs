using System;
using System.Windows;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace Minotec.BenchmarkUtility
{
	/// <summary>
	/// Holds key names for application and system details, not the details themselves. Each value
	/// is its member name in lowercase with underscores, e.g. SystemCPU is "system_cpu". The fields
	/// are static but neither const nor readonly, so an assignment anywhere changes the key for
	/// every later reader, while code that already copied a value keeps the old one.
	/// </summary>
	public class ApplicationInfoName
	{
		
		// Fields
		/// <summary>
		/// Application name.
		/// </summary>
		public static string ApplicationName = "application_name";

		/// <summary>
		/// Application version.
		/// </summary>
		public static string ApplicationVersion = "application_version";

		/// <summary>
		/// Application edition.
		/// </summary>
		public static string ApplicationEdition = "application_edition";

		/// <summary>
		/// Identification number for the software installation.
		/// </summary>
		public static string InstallId = "install_id";

		/// <summary>
		/// Benchmark run ID.
		/// </summary>
		public static string BenchmarkRunId = "benchmark_run_id";

		/// <summary>
		/// Result ID.
		/// </summary>
		public static string ResultId = "result_id";

		/// <summary>
		/// Benchmark upgrade key.
		/// </summary>
		public static string UpgradeKey = "upgrade_key";

		/// <summary>
		/// CPU of system being benchmarked.
		/// </summary>
		public static string SystemCPU = "system_cpu";

		/// <summary>
		/// GPU of system being benchmarked.
		/// </summary>
		public static string SystemGPU = "system_gpu";

		/// <summary>
		/// OS of system being benchmarked.
		/// </summary>
		public static string SystemOS = "system_os";

		/// <summary>
		/// Storage of system being benchmarked.
		/// </summary>
		public static string SystemStorage = "system_storage";

		/// <summary>
		/// Memory of system being benchmarked.
		/// </summary>
		public static string SystemMemory = "system_memory";

		/// <summary>
		/// Benchmark finish time.
		/// </summary>
		public static string BenchmarkFinishTime = "benchmark_finish_time";

        /// <summary>
        /// Default benchmark settings used by the system.
        /// </summary>
        public static string DefaultSettings = "default_settings";
        
        /// <summary>
        /// Path of the specified storage.
        /// </summary>
        public static string StoragePath = "storage_path";

        /// <summary>
        /// Path of the system storage where the executable resides.
        /// </summary>
        public static string SystemStoragePath = "system_storage_path";

        /// <summary>
        /// Path of the secondary storage used for tests.
        /// </summary>
        public static string SecondaryStoragePath = "secondary_storage_path";
    }
}

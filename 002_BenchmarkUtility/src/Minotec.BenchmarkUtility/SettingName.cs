/*
 * Gathers the string keys that name settings as string constants. They cover base paths, logging
 * switches, run and install identifiers, sleeps, battery simulation values, pre- and post-work
 * commands, workload wrapper details and window geometry. Callers can name a key through a
 * constant here instead of repeating the literal text. Some constants share their text with
 * constants in other classes, and two names that look alike stand for different keys.
 */
using System;

namespace Minotec.BenchmarkUtility
{
    public class SettingName
    {
        public const string BaseBinaryPath = "base_binary_path";
        public const string BaseDataPath = "base_data_path";
        public const string BaseTempPath = "base_temp_path";
        public const string BaseLogPath = "base_log_path";
        public const string DefaultSavePath = "default_save_path";
        /// <summary>
        /// Has the same text as PlatformName.Platform, so either constant names the same key.
        /// </summary>
        public const string Platform = "platform";
        public const string VerboseLog = "verbose_log";
        public const string BufferedLog = "buffered_log";
        public const string WorkloadFileLog = "workload_file_log";
        public const string BenchmarkRunId = "benchmark_run_id";
        public const string SystemInfoId = "systeminfo_id";
        public const string InstallId = "install_id";
        public const string RepeatCount = "repeat_count";
        /// <summary>
        /// RunTime and Runtime are separate keys, because "run_time" and "runtime" are different
        /// strings, so one constant cannot stand in for the other.
        /// </summary>
        public const string RunTime = "run_time";
        public const string Runtime = "runtime";
        public const string RunMode = "run_mode";
        public const string DebugSleep = "debug_sleep";
        public const string PreWorkSleep = "pre_work_sleep";
        public const string WindowMessageIdentifier = "window_message_id";
        public const string LogPath = "log_path";
        public const string SimulateBattery = "simulate_battery";
        public const string InitialBatteryCharge = "initial_battery_charge";
        public const string TargetBatteryCharge = "target_battery_charge";
        public const string EnableSystemInfoCollect = "enable_systeminfo_collect";
        public const string EnableSystemInfoMonitor = "enable_systeminfo_monitor";
        /// <summary>
        /// Unlike the other keys, this value contains an upper-case letter, so any exact
        /// case-sensitive comparison must use this spelling.
        /// </summary>
        public const string SystemInfoMonitorInterval = "systemInfo_monitor_interval";
        public const string PreWorkCommandBinary = "pre_work_command_binary";
        public const string PreWorkCommandArguments = "pre_work_command_arguments";
        public const string PreWorkCommandTimeout = "pre_work_command_timeout";
        public const string PostWorkCommandBinary = "post_work_command_binary";
        public const string PostWorkCommandArguments = "post_work_command_arguments";
        public const string PostWorkCommandTimeout = "post_work_command_timeout";
        public const string WorkloadWrapperBinary = "workload_wrapper_binary";
        public const string WorkloadWrapperArguments = "workload_wrapper_arguments";
        public const string Enabled = "enabled";
        public const string StayAlive = "stay_alive";
        public const string StayAliveTag = "stay_alive_tag";
        public const string AllowFail = "allow_fail";
        public const string DefaultFailResult = "default_fail_result";
        public const string IpcTimeout = "ipc_timeout";
        public const string Archive = "archive";
        public const string Binary = "binary";
        public const string MmcssTask = "mmcss_task";
        public const string WindowXPosition = "window_x_position";
        public const string WindowYPosition = "window_y_position";
        public const string WindowXSize = "window_x_size";
        public const string WindowYSize = "window_y_size";
        public const string WindowLock = "window_lock";
        public const string WindowTitle = "window_title";
        public const string Action = "action";
        public const string EnableDump = "enable_dump";
    }
}

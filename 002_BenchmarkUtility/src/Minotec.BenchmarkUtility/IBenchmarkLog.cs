namespace Minotec.BenchmarkUtility
{
    /// <summary>
    /// Signature of OnBenchmarkLogEvent. The event is raised for every AddEntry whether or not
    /// BeginBenchmark() is active, so handlers also see entries that reach no file. With buffering
    /// on, an entry can reach handlers before it reaches the file, which is only ensured once
    /// EndBenchmark() runs.
    /// </summary>
    public delegate void BenchmarkLogEventHandler(object sender, BenchmarkLogEventArgs args);

    /// <summary>
    /// Implements simple logging to benchmark log files and log event output.
    /// </summary>
    /// <remarks>
    /// For a specific benchmark (e.g. one test run), the BeginBenchmark() method causes the intialization
    /// of a new log file. The EndBenchmark() method only clears the current log path - the log file remains
    /// accessible with the CurrentLogPath property until the next BeginBenchmark() call. This way you
    /// can access the log after the benchmark has ended. 
    /// 
    /// Regardless of the begin/end state, AddEntry() calls cause log output. Thus, if BeginBenchmark() has not been called, or if just 
    /// <see cref="IBenchmarkLog.EndBenchmark"/> has just been called, AddEntry() merely raises the event and does not write any entries to a file.
    /// </remarks>
    public interface IBenchmarkLog
    {
        /// <summary>
        /// Sets a new base log directory. Subsequent benchmarks will be logged under this path.
        /// </summary>
        /// <param name="baseLogPath">The base directory log files etc. will be stored in</param>
        /// <param name="directoryName">The name of the subdirectory the log files and subsequent data will be stored in</param>
        /// <param name="buffered">If false, writes messages always to the log file as soon as possible. If true, messages are only ensured to get into the log once EndBenchmark() is called.</param>
        /// <param name="translator">If not null, calls Translate() with each logged event</param>
        void BeginBenchmark(string baseLogPath, string directoryName, string mainLogFileName, bool buffered, int logCountToKeep, IBenchmarkRunEventTranslator translator);

        /// <summary>
        /// Flushes log buffers and clears the current log file. A subsequent AddEntry does not write to any file before the next BeginBenchmark() call.
        /// </summary>
        void EndBenchmark();

        /// <summary>
        /// Returns the path of the current log, or null if no log is currently active.
        /// </summary>
        string CurrentLogPath { get; }

        /// <summary>
        /// Adds an entry to the log. The event is raised and the message is also be logged to the current log file (if any is active)
        /// </summary>
        /// <param name="msg">The message to log</param>
        void AddEntry(string msg);

        /// <summary>
        /// Adds an event to the log. Raises the log event like AddEntry but translates the event to a log message first before logging it.
        /// </summary>
        /// <param name="args">The event itself</param>
        void AddRunEvent(BenchmarkRunEventArgs args);

        /// <summary>
        /// Adds an entry to the log prepended with the time of the day. Might be useful when the process is slow.
        /// </summary>
        /// <param name="msg">The message to log</param>
        void AddTimedEntry(string msg);

        /// <summary>
        /// The event raised when a new log event is added to the log.
        /// </summary>
        event BenchmarkLogEventHandler OnBenchmarkLogEvent;
    }
}

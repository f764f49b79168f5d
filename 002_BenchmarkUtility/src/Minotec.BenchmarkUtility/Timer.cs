using System;
using System.Diagnostics;

namespace Minotec.BenchmarkUtility
{
    /// <summary>
    /// Internal timer interface implementation.
    /// It can be used to measure durations of various actions.
    /// Handling nested timers is undefined behavior.
    /// </summary>
    internal class Timer : ITimer
    {
        private Stopwatch m_Stopwatch;
        private long m_StartTicks;
        private long m_StopTicks;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Timer()
        {
            m_Stopwatch = new Stopwatch();
        }

        /// <summary>
        /// Start timer.
        /// </summary>
        public void Start()
        {
            // Start alone would resume the accumulated time, so Reset makes every Start measure
            // from zero.
            m_Stopwatch.Reset();
            m_Stopwatch.Start();

            m_StartTicks = DateTime.UtcNow.Ticks;
        }

        /// <summary>
        /// Stops timer.
        /// </summary>
        public void Stop()
        {
            m_Stopwatch.Stop();

            m_StopTicks = DateTime.UtcNow.Ticks;
        }

        /// <summary>
        /// Get elapsed time in milli seconds.
        /// </summary>
        /// <returns>How much time has elapsed in optimal case.</returns>
        public long Elapsed()
        {
            // Converts raw ticks to whole milliseconds, truncating. For example, 25,000,000 ticks
            // at a Frequency of 10,000,000 gives 2500.
            return (1000 * m_Stopwatch.ElapsedTicks) / Stopwatch.Frequency;
        }

        /// <summary>
        /// Gets stopwatch deviation from precise clock. This compares the DateTime.UtcNow
        /// ticks between start and stop against the elapsed stopwatch milliseconds.
        /// </summary>
        /// <returns>How accurate the stopwatch has been after the last start and stop.</returns>
        public double GetDeviation()
        {
            // DateTime ticks are 100 ns units, so a perfect match gives 10000. For example,
            // 10,000,000 ticks over 1000 ms gives 10000. Zero elapsed milliseconds gives Infinity
            // or NaN, not an exception.
            return (m_StopTicks - m_StartTicks) / m_Stopwatch.Elapsed.TotalMilliseconds;
        }
    }
}

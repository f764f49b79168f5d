using System;

namespace Minotec.BenchmarkUtility
{
    /// <summary>
    /// Carries a message added to the benchmark log.
    /// </summary>
    public class BenchmarkLogEventArgs : EventArgs
    {
        /// <summary>
        /// The message is stored as given; null is not rejected.
        /// </summary>
        public BenchmarkLogEventArgs(string message)
        {
            Message = message;
        }

        /// <summary>
        /// The logged message.
        /// </summary>
        public string Message { get; private set; }
    }
}

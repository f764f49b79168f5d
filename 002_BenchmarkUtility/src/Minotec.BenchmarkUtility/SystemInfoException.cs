/*
 * An exception carrying only a message and, optionally, the inner exception that caused it.
 */
using System;

namespace Minotec.BenchmarkUtility
{
    public class SystemInfoException : Exception
    {
        public SystemInfoException(string message) : base(message) { }
        public SystemInfoException(string message, Exception innerException) : base(message, innerException) { }
    }
}

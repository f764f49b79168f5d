using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Minotec.BenchmarkUtility
{
    /// <summary>
    /// Logs a benchmark to a main log file in a directory of its own, and raises a log event for every entry.
    /// </summary>
    internal class BenchmarkLog : IBenchmarkLog
    {
        private readonly object m_Lock = new object();
        private string m_CurrentLogPath;
        private bool m_Active;
        private bool m_Buffered;
        private StringBuilder m_Buffer = new StringBuilder();
        private IBenchmarkRunEventTranslator m_Translator;

        public event BenchmarkLogEventHandler OnBenchmarkLogEvent;

        internal BenchmarkLog()
        {
        }

        /// <summary>
        /// Makes the log directory and its main log file, and keeps only the newest logCountToKeep
        /// log directories under the base log path.
        /// </summary>
        public void BeginBenchmark(string baseLogPath, string directoryName, string mainLogFileName, bool buffered, int logCountToKeep, IBenchmarkRunEventTranslator translator)
        {
            lock (m_Lock)
            {
                EndBenchmark();

                string logDirectory = Path.GetFullPath(Path.Combine(baseLogPath, directoryName));
                Directory.CreateDirectory(logDirectory);
                m_CurrentLogPath = Path.Combine(logDirectory, mainLogFileName);
                File.WriteAllText(m_CurrentLogPath, "");

                var oldDirectories = new DirectoryInfo(baseLogPath).GetDirectories()
                    .Where(directory => directory.FullName.TrimEnd(Path.DirectorySeparatorChar) != logDirectory.TrimEnd(Path.DirectorySeparatorChar))
                    .OrderByDescending(directory => directory.LastWriteTimeUtc)
                    .ThenByDescending(directory => directory.Name, StringComparer.Ordinal)
                    .Skip(Math.Max(logCountToKeep - 1, 0));
                foreach (DirectoryInfo directory in oldDirectories)
                {
                    directory.Delete(true);
                }

                m_Buffered = buffered;
                m_Translator = translator;
                m_Active = true;
            }
        }

        /// <summary>
        /// Writes the buffered entries. The log file stays in CurrentLogPath until the next BeginBenchmark.
        /// </summary>
        public void EndBenchmark()
        {
            lock (m_Lock)
            {
                if (m_Active && m_Buffer.Length > 0)
                {
                    File.AppendAllText(m_CurrentLogPath, m_Buffer.ToString());
                }
                m_Buffer.Clear();
                m_Active = false;
            }
        }

        public string CurrentLogPath
        {
            get { return m_CurrentLogPath; }
        }

        public void AddEntry(string msg)
        {
            BenchmarkLogEventHandler handler = OnBenchmarkLogEvent;
            if (handler != null)
            {
                handler(this, new BenchmarkLogEventArgs(msg));
            }

            lock (m_Lock)
            {
                if (m_Active)
                {
                    if (m_Buffered)
                    {
                        m_Buffer.AppendLine(msg);
                    }
                    else
                    {
                        File.AppendAllText(m_CurrentLogPath, msg + Environment.NewLine);
                    }
                }
            }
        }

        /// <summary>
        /// Logs the translator's text for the event, or a plain description of it when there is no translator.
        /// Nothing is logged when the translator answers null.
        /// </summary>
        public void AddRunEvent(BenchmarkRunEventArgs args)
        {
            string text = m_Translator != null ? m_Translator.Translate(args) : Describe(args);
            if (text != null)
            {
                AddEntry(text);
            }
        }

        public void AddTimedEntry(string msg)
        {
            AddEntry(DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + msg);
        }

        private static string Describe(BenchmarkRunEventArgs args)
        {
            string text = args.m_Type.ToString();
            if (!String.IsNullOrEmpty(args.m_Set))
            {
                text += " " + args.m_Set;
            }
            if (!String.IsNullOrEmpty(args.m_Workload))
            {
                text += " " + args.m_Workload;
            }
            if (!String.IsNullOrEmpty(args.m_Message))
            {
                text += ": " + args.m_Message;
            }
            return text;
        }
    }
}

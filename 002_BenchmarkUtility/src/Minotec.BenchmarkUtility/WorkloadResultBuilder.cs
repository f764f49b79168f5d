/*
 * Collects a workload's results as an XML tree rooted at workload_result and renders it as text.
 * The public Add and Log methods format values and build elements with the private Build methods.
 * They pass these to private Add methods, which create the root and the quantities, log or
 * secondary_results containers the first time each is needed. Doubles and longs go through
 * ResultValueConversion.FormatStandardResult so that values share one text format. Clear drops the
 * tree, and the next addition starts a new root.
 */
using System;
using System.Xml.XPath;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Minotec.BenchmarkUtility
{
    internal class WorkloadResultBuilder : IWorkloadResultBuilder
    {
        /// <summary>
        /// Null until the first addition or SetResults call, and every Add method creates it on
        /// demand.
        /// </summary>
        private XElement m_Results;
        private bool m_VerboseLog;

        internal WorkloadResultBuilder()
        {
        }

        public void Clear()
        {
            m_Results = null;
        }
        #region technical debt
        public void SetResults(XElement results)
        {
            m_Results = results;
        }

        public XElement GetResults()
        {
            return m_Results;
        }
        #endregion

        public string GetXMLString()
        {
            // With nothing recorded, the output is an empty workload_result element instead of an
            // empty string.
            return m_Results == null ? new XElement("workload_result").ToString() : m_Results.ToString();
        }

        public bool VerboseLog
        {
            get { return m_VerboseLog; }
            set { m_VerboseLog = value; }
        }

        public void AddQuantity(string shortName, string description)
        {
            XElement quantity = BuildQuantityElement(shortName, description);
            AddQuantity(quantity);
        }

        public void Log(bool verbose, string quantity, string unit, long time, object value)
        {
            // Non-verbose entries are always kept, while verbose ones are kept only while
            // VerboseLog is true.
            if (!verbose || (verbose && m_VerboseLog == true))
            {
                // Use standard format only for doubles. We can later pass Type info as well if needed.
                string unified = value is double ? ResultValueConversion.FormatStandardResult((double)value) : value.ToString();

                // Time 1500, quantity "fps", unit "Hz" and value 59.9 become an entry element with
                // t="1500", q="fps" and u="Hz", holding the standard text of 59.9.
                XElement ent = BuildLogEntryElement(time, quantity, unit, unified);
                AddLogEntry(ent);
            }
        }

        public void Log(string quantity, string unit, long time, object value)
        {
            // The shorter overloads pass null for a missing quantity or unit, which leaves that
            // attribute off, and 0 for a missing time.
            Log(false, quantity, unit, time, value);
        }

        public void Log(string unit, long time, object value)
        {
            Log(false, null, unit, time, value);
        }

        public void Log(long time, object value)
        {
            Log(false, null, null, time, value);
        }

        public void Log(object value)
        {
            Log(false, null, null, 0, value);
        }

        public void LogVerbose(string quantity, string unit, long time, object value)
        {
            // The verbose variants take the same path, but their entries are dropped unless
            // VerboseLog is set.
            Log(true, quantity, unit, time, value);
        }

        public void LogVerbose(string unit, long time, object value)
        {
            Log(true, null, unit, time, value);
        }

        public void LogVerbose(long time, object value)
        {
            Log(true, null, null, time, value);
        }

        public void LogVerbose(object value)
        {
            Log(true, null, null, 0, value);
        }

        public void AddPrimaryResult(string unit, double value)
        {
            AddPrimaryResult(null, unit, value);
        }

        public void AddPrimaryResult(string quantity, string unit, double value)
        {
            // Goes through Add, which keeps only the first element of a given name, so a second
            // primary result is silently ignored.
            XElement prim = BuildPrimaryResultElement(quantity, unit, ResultValueConversion.FormatStandardResult(value));
            Add(prim);
        }

        public void AddPrimaryResult(string unit, long value)
        {
            AddPrimaryResult(null, unit, value);
        }

        public void AddPrimaryResult(string quantity, string unit, long value)
        {
            XElement prim = BuildPrimaryResultElement(quantity, unit, ResultValueConversion.FormatStandardResult(value));
            Add(prim);
        }

        public void AddSecondaryResultValue(string quantity, string unit, double value)
        {
            XElement sec = BuildSecondaryResultValueElement(quantity, unit, ResultValueConversion.FormatStandardResult(value));
            AddSecondaryResult(sec);
        }

        public void AddSecondaryResultValue(string quantity, string unit, long value)
        {
            XElement sec = BuildSecondaryResultValueElement(quantity, unit, ResultValueConversion.FormatStandardResult(value));
            AddSecondaryResult(sec);
        }

        public void AddChecksum(string checksum)
        {
            XElement ent = new XElement("checksum");
            ent.Value = checksum;
            // Only the first checksum is stored, and later calls have no effect.
            Add(ent);
        }

        public void Log(long time, string message)
        {
            // Resolves to the four-argument Log, so the message is logged as a non-verbose entry
            // with no quantity or unit attribute.
            Log(null, null, time, message);
        }

        private void Add(XElement element)
        {
            if (m_Results == null)
            {
                m_Results = new XElement("workload_result");
            }

            // Elements are unique by name under the root, and a new one with an existing name is
            // dropped instead of replacing the old one.
            if (m_Results.Element(element.Name) == null)
            {
                m_Results.Add(element);
            }
        }

        private void AddQuantity(XElement quantity)
        {
            if (m_Results == null)
            {
                m_Results = new XElement("workload_result");
            }

            XElement quants = m_Results.Element("quantities");
            if (quants == null)
            {
                quants = new XElement("quantities");
                m_Results.Add(quants);
            }

            // Unlike Add, quantities accumulate: each call appends another quantity element,
            // duplicates included.
            quants.Add(quantity);
        }

        private void AddLogEntry(XElement checkpoint)
        {
            if (m_Results == null)
            {
                m_Results = new XElement("workload_result");
            }

            XElement log = m_Results.Element("log");
            if (log == null)
            {
                log = new XElement("log");
                m_Results.Add(log);
            }

            log.Add(checkpoint);
        }

        private void AddSecondaryResult(XElement subresult)
        {
            if (m_Results == null)
            {
                m_Results = new XElement("workload_result");
            }

            XElement subs = m_Results.Element("secondary_results");
            if (subs == null)
            {
                subs = new XElement("secondary_results");
                m_Results.Add(subs);
            }

            subs.Add(subresult);
        }

        private XElement BuildQuantityElement(string shortName, string description)
        {
            XElement quant = new XElement("quantity");
            quant.Value = description;
            // The short name becomes the id attribute and the description becomes the element
            // text.
            quant.Add(new XAttribute("id", shortName));
            return quant;
        }

        private XElement BuildLogEntryElement(long time, string quantity, string unit, string value)
        {
            XElement checkpoint = new XElement("entry");
            checkpoint.Value = value;
            checkpoint.Add(new XAttribute("t", time));
            // Null and empty strings both leave the attribute off.
            if (quantity != null && quantity != "")
            {
                checkpoint.Add(new XAttribute("q", quantity));
            }
            if (unit != null && unit != "")
            {
                checkpoint.Add(new XAttribute("u", unit));
            }

            return checkpoint;
        }

        private XElement BuildPrimaryResultElement(string quantity, string unit, string value)
        {
            XElement prim = new XElement("primary_result");
            if (quantity != null && quantity != "")
            {
                prim.Add(new XAttribute("quantity", quantity));
            }
            if (unit != null && unit != "")
            {
                prim.Add(new XAttribute("unit", unit));
            }
            // The quantity and unit attributes appear only when non-empty, and the formatted value
            // is the element text.
            prim.Value = value;
            return prim;
        }

        private XElement BuildSecondaryResultValueElement(string quantity, string unit, string value)
        {
            XElement subres = new XElement("secondary_result");
            if (quantity != null && quantity != "")
            {
                subres.Add(new XAttribute("quantity", quantity));
            }
            if (unit != null && unit != "")
            {
                subres.Add(new XAttribute("unit", unit));
            }
            // Same shape as the primary result, but these go under secondary_results and may
            // repeat.
            subres.Value = value;
            return subres;
        }
    }
}

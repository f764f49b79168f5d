/*
 * Wraps a result package that holds a benchmark's result XML and system info. It loads, saves and
 * posts that package, and shows file dialogs for result files. Both BuildResult and Load fill the
 * package and then parse its XML into the read-only OffLine* string properties. Those properties
 * feed a display that needs no server. Clear resets the package and reapplies product metadata and
 * server URLs. HasResult tracks whether a result is loaded.
 */
using System;
using System.IO;
using System.Globalization;
using System.Diagnostics;
using System.Xml;
using System.Threading;

using Minotec.BenchmarkUtility;

using Microsoft.Win32;

namespace UiCore.Code
{
    public class ResultManager
    {
        /// <summary>
        /// Owns the result data and server endpoints; every load, save and post goes through it.
        /// </summary>
        private IResultPackage m_ResultPackage;

        private string m_ProductVersion;
        private string m_SystemInfoVersion;

        /// <summary>
        /// Set true by BuildResult and Load, and false by Clear.
        /// </summary>
        private bool m_HasResult = false;

        #region Result properties
        public string Result { get { return m_ResultPackage.Result; } }
        public bool HasResult { get { return m_HasResult; } }
        #endregion

        #region Offline result properties

        /// <summary>
        /// These OffLine* values are filled only by ExtractOffLineInfo; each is "" when its node is
        /// absent, and workload results are "-" when unparsable.
        /// </summary>
        public string OffLineResult { get; private set; }
        public string OffLinePreset { get; private set; }
        public string OffLineGraphicsScore { get; private set; }
        public string OffLinePhysicsScore { get; private set; }
        public string OffLineCombinedScore { get; private set; }
        public string OffLineGT1Result { get; private set; }
        public string OffLineGT2Result { get; private set; }
        public string OffLineGT3Result { get; private set; }
        public string OffLineGT4Result { get; private set; }
        public string OffLinePTResult { get; private set; }
        public string OffLineCTResult { get; private set; }
        public string OffLineCpuInfo { get; private set; }
        public string OffLineTime { get; private set; }

        public string OffLineGpuInfo { get; private set; }        

        #endregion

        public ResultManager(string productVersion, string systeminfoVersion)
        {
            m_ProductVersion = productVersion;
            m_SystemInfoVersion = systeminfoVersion;
            m_ResultPackage = BenchmarkUtilityFactory.CreateResultPackage();
            // Must follow the two field assignments, because InitializeExporter copies them into
            // the package.
            InitializeExporter();
        }

        public void BuildResult(XmlDocument resultXml, ISystemInfo systemInfo)
        {
            // Set before parsing, so the flag is already true if ExtractOffLineInfo throws.
            m_HasResult = true;

            m_ResultPackage.Result = resultXml.OuterXml;
            m_ResultPackage.ReadSystemInfo(systemInfo);

            // Runs after Result is set, because it parses the Result property.
            ExtractOffLineInfo();
        }

        public void Clear()
        {
            m_ResultPackage.Clear();
            // Reapplies product ids, versions and URLs after the package's own Clear.
            InitializeExporter();

            m_HasResult = false;
        }

        public void Load(string filename)
        {
            m_ResultPackage.Load(filename);
            ExtractOffLineInfo();

            // Set only after loading and parsing both succeed; an exception leaves the flag
            // unchanged.
            m_HasResult = true;
        }

        public void Reparse()
        {
            // Re-reads the OffLine* values from the package's current Result without loading
            // anything.
            ExtractOffLineInfo();
        }

        public void Save(string filename)
        {
            m_ResultPackage.Save(filename);
        }

        public void Post()
        {
            Post(ServerChoice.Official, null);
        }


        public void Post(String filename)
        {
            Post(ServerChoice.Official, filename);
        }

        public void PostLocalHost()
        {
            Post(ServerChoice.Localhost, null);
        }

        public void PostLocalHost(String filename)
        {
            Post(ServerChoice.Localhost, filename);
        }

        /// <summary>
        /// A null filename posts the in-memory package; otherwise the named file is posted. Blocks
        /// until the post finishes, then opens the response URL or throws.
        /// </summary>
        private void Post(ServerChoice serverChoice, String filename)
        {
            m_ResultPackage.Server = serverChoice;

            if (filename != null)
            {
                m_ResultPackage.Post(filename);
            }
            else
            {
                m_ResultPackage.Post();
            }

            // Polls every 10 ms and blocks the calling thread until IsPosting turns false.
            while (m_ResultPackage.IsPosting)
            {
                Thread.Sleep(10);
            }

            if (m_ResultPackage.GetPostSuccess())
            {
                // UseShellExecute hands the response URL to the shell, which opens it with the
                // handler registered for it.
                Process p = new Process();
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = m_ResultPackage.GetPostResponseUrl();                
                p.Start();
            }
            else
            {
                // Carries the package's own error text.
                throw new Exception("Posting result to results.example failed: " + m_ResultPackage.GetPostError());
            }
        }

        /// <summary>
        /// Only a true dialog result counts; false or null returns "".
        /// </summary>
        public static string OpenFileDialog()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = "Open 3DMark result file";
            dialog.Filter = "3DMark result files (*.3dmark-11-result)|*.3dmark-11-result";

            dialog.InitialDirectory = Directory.GetCurrentDirectory();
            Nullable<bool> result = dialog.ShowDialog();
            if (result == true)
            {                
                // Moving the current directory to the chosen folder makes the next dialog start
                // there, since each dialog uses the current directory as its initial one.
                Directory.SetCurrentDirectory(Path.GetDirectoryName(dialog.FileName));
                return dialog.FileName;
            }
            return "";
        }

        public static string[] OpenFilesDialog()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = "Open 3DMark result file";
            dialog.Filter = "3DMark result files (*.3dmark-11-result)|*.3dmark-11-result";
            dialog.Multiselect = true;

            dialog.InitialDirectory = Directory.GetCurrentDirectory();
            Nullable<bool> result = dialog.ShowDialog();
            if (result == true)
            {
                Directory.SetCurrentDirectory(Path.GetDirectoryName(dialog.FileNames[0]));
            }
            // FileNames is returned whether or not the dialog was confirmed; the current directory
            // moves only on confirmation.
            return dialog.FileNames;
        }

        public static string SaveFileDialog()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Title = "Save 3DMark result file";
            dialog.Filter = "3DMark result files (*.3dmark-11-result)|*.3dmark-11-result";
            dialog.FileName = "default.3dmark-11-result";

            dialog.InitialDirectory = Directory.GetCurrentDirectory();
            Nullable<bool> result = dialog.ShowDialog();
            if (result == true)
            {                
                Directory.SetCurrentDirectory(Path.GetDirectoryName(dialog.FileName));
                return dialog.FileName;
            }
            return "";
        }

        /// <summary>
        /// Writes fixed product identity and version fields plus one receiver URL per ServerChoice;
        /// Post picks among them by setting Server.
        /// </summary>
        private void InitializeExporter()
        {
            m_ResultPackage.ProductId = "3DMark 11";
            m_ResultPackage.ProductVersion = m_ProductVersion;

            m_ResultPackage.ResultVersion = "2";
            m_ResultPackage.CustomVersion = "0";
            m_ResultPackage.SystemInfoVersion = m_SystemInfoVersion;

            m_ResultPackage.SetUrl(ServerChoice.Localhost, "http://127.0.0.1:81/receiver/3dm11");
            m_ResultPackage.SetUrl(ServerChoice.Development, "http://staging.example/receiver/3dm11");
            m_ResultPackage.SetUrl(ServerChoice.Official, "http://results.example/receiver/3dm11");
        }

        /// <summary>
        /// Uses only the first match. InnerXml keeps markup, so an escaped "&amp;amp;" stays
        /// escaped, and no match gives "".
        /// </summary>
        static string ExtractInnerXml(XmlNode node, string xpath)
        {
            XmlNode n = node.SelectSingleNode(xpath);
            if (n == null)
                return "";

            return n.InnerXml;
        }

        /// <summary>
        /// Each match is followed by the separator, so two values A and B give A, NewLine, B,
        /// NewLine, and no match gives "".
        /// </summary>
        static string JoinInnerXmls(XmlNode node, string xpath, string separator)
        {
            XmlNodeList ns = node.SelectNodes(xpath);
            string s = "";

            foreach (XmlNode n in ns)
            {
                s += n.InnerXml + separator;
            }
            return s;
        }

        /// <summary>
        /// Reads a workload's primary result and formats it with two decimals under the invariant
        /// culture, so "1234.5" becomes "1234.50".
        /// </summary>
        static string ExtractWorkloadResult(XmlNode node, string name)
        {            
            string value = ExtractInnerXml(node, "//workload[name=\"" + name + "\"]/results/result/primary_result");
            string result;

            try
            {
                result = float.Parse(value, NumberFormatInfo.InvariantInfo).ToString("f2");
            }
            catch (FormatException)
            {
                // A missing node yields "", which float.Parse rejects, so absent workloads show
                // "-".
                return "-";
            }
            catch (OverflowException)
            {
                return "-";
            }
            return result;
        }

        private void ExtractOffLineInfo()
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With a null resolver, LoadXml fetches no external DTDs or entities; malformed XML
            // still throws out of BuildResult, Load or Reparse.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(Result);

            OffLineResult = ExtractInnerXml(xmlDoc, "//result[name=\"3DMarkScore\"]/value");
            OffLineGraphicsScore = ExtractInnerXml(xmlDoc, "//result[name=\"GraphicsScore\"]/value");
            OffLinePhysicsScore = ExtractInnerXml(xmlDoc, "//result[name=\"PhysicsScore\"]/value");
            OffLineCombinedScore = ExtractInnerXml(xmlDoc, "//result[name=\"CombinedScore\"]/value");
            OffLineGT1Result = ExtractWorkloadResult(xmlDoc, Id.GameTest1);
            OffLineGT2Result = ExtractWorkloadResult(xmlDoc, Id.GameTest2);
            OffLineGT3Result = ExtractWorkloadResult(xmlDoc, Id.GameTest3);
            OffLineGT4Result = ExtractWorkloadResult(xmlDoc, Id.GameTest4);
            OffLinePTResult = ExtractWorkloadResult(xmlDoc, Id.GameTest5);
            OffLineCTResult = ExtractWorkloadResult(xmlDoc, Id.GameTest6);

            OffLinePreset = ExtractInnerXml(xmlDoc, "//info[name=\"preset\"]/value");
            OffLineCpuInfo = ExtractInnerXml(xmlDoc, "//info[name=\"system_cpu\"]/value");
            // Several adapter descriptions are joined one per line.
            OffLineGpuInfo = JoinInnerXmls(xmlDoc, "//info[name=\"dxgi_adapter_description\"]/value", Environment.NewLine);

            string time = ExtractInnerXml(xmlDoc, "//info[name=\"benchmark_finish_time\"]/value");
            if (time.Length > 0)
            {
                // RoundtripKind keeps a UTC or offset marker, so ToLocalTime converts correctly; a
                // string without a marker is Unspecified, which ToLocalTime treats as UTC. An
                // unparsable time throws FormatException.
                DateTime offLineTime = DateTime.Parse(time, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.RoundtripKind);
                OffLineTime = offLineTime.ToLocalTime().ToString();
            }
            else
            {
                OffLineTime = "";
            }            
        }
    }
}

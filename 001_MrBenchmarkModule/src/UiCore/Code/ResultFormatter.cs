/*
 * Turns benchmark result XML into exported result documents, and lets the user view, save, open or
 * merge them through Windows file dialogs and the shell. Each Format overload converts its input
 * XmlDocuments to XElement, runs them through an exporter from BenchmarkUtilityFactory at the All
 * detail level, and stores the converted-back output in Xml. View and Save read that Xml, so a
 * Format call must come first. CombineSaved loads several files, formats them together and then
 * offers to save the merged result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Xml;
using System.Xml.Linq;

using Minotec.BenchmarkUtility;

using Microsoft.Win32;

namespace UiCore.Code
{
    public class ResultFormatter
    {
        public ResultFormatter()
        {
        }

        /// <summary>
        /// Holds the output of the most recent Format call and stays null until one has run, which
        /// View and Save depend on.
        /// </summary>
        public XmlDocument Xml { get; private set; }

        public void Format(XmlDocument result)
        {
            XElement l_BenchmarkResults = XmlConversion.ToXElement(result);

            IResultExporter exporter = BenchmarkUtilityFactory.CreateResultExporter();
            // A single result goes through the Export overload that takes one element, while the
            // multi-result overloads pass a list plus a file map.
            XElement l_ExportedResults = exporter.Export(l_BenchmarkResults, ResultExporterDetailLevel.All);

            Xml = XmlConversion.ToXmlDocument(l_ExportedResults);
        }

        public void Format(IEnumerable<XmlDocument> results)
        {
            List<XElement> benchmarkResults = new List<XElement>();

            for (int i = 0; i < results.Count(); i++)
            {
                benchmarkResults.Add(XmlConversion.ToXElement(results.ElementAt(i)));
            }

            IResultExporter exporter = BenchmarkUtilityFactory.CreateResultExporter();
            // Passing null for the file map exports the results without source file names, as
            // CombineSaved does.
            XElement exportedResults = exporter.Export(benchmarkResults, null, ResultExporterDetailLevel.All);

            Xml = XmlConversion.ToXmlDocument(exportedResults);
        }

        public void Format(IEnumerable<XmlDocument> results, string[] filenames)
        {
            var benchmarkResults = new List<XElement>();
            var filemap = new Dictionary<XElement, string>();

            for (int i = 0; i < results.Count(); i++)
            {
                XElement el = XmlConversion.ToXElement(results.ElementAt(i));
                benchmarkResults.Add(el);
                // filenames is indexed in step with results, so it needs at least as many entries
                // as there are results; with three results, filenames[0] to filenames[2] map to
                // the matching elements.
                filemap.Add(el, filenames[i]);
            }

            IResultExporter exporter = BenchmarkUtilityFactory.CreateResultExporter();
            XElement exportedResults = exporter.Export(benchmarkResults, filemap, ResultExporterDetailLevel.All);

            Xml = XmlConversion.ToXmlDocument(exportedResults);
        }

        public void View()
        {
            // A random name in the temp folder keeps repeated views from overwriting each other's
            // files.
            var filename = Path.Combine(Path.GetTempPath(), "3Dmark11_" + Path.GetRandomFileName() + ".xml");
            Xml.Save(filename);
            ShellView(filename);
        }

        public void Save()
        {
            var dialog = new SaveFileDialog();
            dialog.Title = "Save XML result file";
            dialog.Filter = "XML files (*.xml)|*.xml";
            dialog.FileName = "3dmark11_result.xml";

            var ret = dialog.ShowDialog();

            // ShowDialog returns a nullable bool, so only an explicit true saves; cancel or null
            // writes nothing.
            if (ret == true)
                Xml.Save(dialog.FileName);
        }

        public void ViewSaved()
        {
            var dialog = new OpenFileDialog();
            dialog.Title = "Open XML result file";
            dialog.Filter = "XML files (*.xml)|*.xml";

            var ret = dialog.ShowDialog();

            if (ret == true)
                ShellView(dialog.FileName);
        }

        public void CombineSaved()
        {
            var dialog = new OpenFileDialog();
            dialog.Title = "Open XML result file";
            dialog.Filter = "XML files (*.xml)|*.xml";
            dialog.Multiselect = true;

            var ret = dialog.ShowDialog();

            if (ret == true)
            {
                var results = new List<XmlDocument>(dialog.FileNames.Length);
                foreach (var fn in dialog.FileNames)
                {
                    var xml = new XmlDocument();
                    // With no resolver, external DTDs or entities referenced by a loaded file are
                    // not fetched.
                    xml.XmlResolver = null;
                    xml.Load(fn);
                    results.Add(xml);
                }
                // Replaces Xml with the combined export, so the following Save writes the merged
                // document.
                Format(results);

                Save();
            }
        }

        /// <summary>
        /// Copies a node under parent: an element is imported deeply with its attributes stripped,
        /// an attribute becomes an element of the same name holding its value, and anything else,
        /// null included, yields defaultElement with defaultValue.
        /// </summary>
        void AppendForeign(XmlElement parent, XmlNode foreign, string defaultElement, string defaultValue)
        {
            var e = foreign as XmlElement;
            var a = foreign as XmlAttribute;

            if (e != null)
            {
                e = parent.OwnerDocument.ImportNode(e, true) as XmlElement;
                e.RemoveAllAttributes();
            }
            else if (a != null)
            {
                e = parent.OwnerDocument.CreateElement(a.Name);
                // InnerXml parses the value as markup, so the text must be well-formed XML
                // content.
                e.InnerXml = a.Value;
            }
            else
            {
                e = parent.OwnerDocument.CreateElement(defaultElement);
                e.InnerXml = defaultValue;
            }

            parent.AppendChild(e);
        }

        void AppendHeaderColumn(XmlElement row, string header)
        {
            var c = row.OwnerDocument.CreateElement("column");
            c.InnerXml = header;
            row.AppendChild(c);
        }

        void ShellView(string filename)
        {
            // UseShellExecute makes the OS open the file with its associated application instead
            // of running it as a program.
            var p = new Process();
            p.StartInfo.UseShellExecute = true;
            p.StartInfo.FileName = filename;
            p.Start();
        }

        private class ResultFilePair
        {
            public XmlElement Result;
            public string File;
            public ResultFilePair(XmlElement result, string file)
            {
                Result = result;
                File = file;
            }
        }
    }
}

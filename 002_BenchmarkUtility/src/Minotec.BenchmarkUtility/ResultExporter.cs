using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Minotec.BenchmarkUtility
{
	/// <summary>
	/// Exports benchmark results with the parts that a detail level keeps.
	/// </summary>
	internal class ResultExporter : IResultExporter
	{
		internal ResultExporter()
		{
		}

		/// <summary>
		/// Exports several results under one root, each tagged with its string where one is given.
		/// </summary>
		public XElement Export(IEnumerable<XElement> results, Dictionary<XElement, string> resultTags, ResultExporterDetailLevel details)
		{
			XElement exported = new XElement("benchmark_results");
			foreach (XElement result in results)
			{
				XElement copy = Export(result, details);
				string tag;
				if (resultTags != null && resultTags.TryGetValue(result, out tag))
				{
					copy.SetAttributeValue("tag", tag);
				}
				exported.Add(copy);
			}
			return exported;
		}

		/// <summary>
		/// Returns a copy of the result without the parts whose detail flag is off.
		/// </summary>
		public XElement Export(XElement result, ResultExporterDetailLevel details)
		{
			XElement copy = new XElement(result);
			if (!Has(details, ResultExporterDetailLevel.Scores))
			{
				copy.Elements("results").Remove();
			}
			Remove(copy, details, ResultExporterDetailLevel.PrimaryResults, "primary_result", "compound_result");
			Remove(copy, details, ResultExporterDetailLevel.SecondaryResults, "secondary_results");
			Remove(copy, details, ResultExporterDetailLevel.Log, "log");
			Remove(copy, details, ResultExporterDetailLevel.SystemInfo, "systeminfo");
			Remove(copy, details, ResultExporterDetailLevel.RepeatIndices, "repeat_index");
			Remove(copy, details, ResultExporterDetailLevel.BenchmarkInfo, "settings");
			if (!Has(details, ResultExporterDetailLevel.BenchmarkInfo))
			{
				// The systeminfo lives inside application_info: it is all that stays there
				copy.Descendants("application_info").Elements().Where(element => element.Name.LocalName != "systeminfo").Remove();
				copy.Descendants("application_info").Where(element => !element.HasElements).Remove();
			}
			return copy;
		}

		private static bool Has(ResultExporterDetailLevel details, ResultExporterDetailLevel flag)
		{
			return (details & flag) == flag;
		}

		private static void Remove(XElement result, ResultExporterDetailLevel details, ResultExporterDetailLevel flag, params string[] elementNames)
		{
			if (!Has(details, flag))
			{
				result.Descendants().Where(element => elementNames.Contains(element.Name.LocalName)).Remove();
			}
		}
	}
}

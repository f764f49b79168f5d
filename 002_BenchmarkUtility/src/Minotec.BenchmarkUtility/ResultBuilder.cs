/*
 * Reads and writes results in a benchmark XML element. Per-repeat workload results are read under
 * set/workload/results/result, compound results are kept on the workload elements, and benchmark
 * results are kept under results/result with a sets tree of workload quantities. Elements are
 * found by the text of their name child, and the queries are lazy LINQ sequences that run when
 * enumerated. The add methods replace an entry of the same name or quantity. ResultValueConversion
 * formats every value written and parses every value read, and value lists hold NaN where a value
 * does not parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Minotec.BenchmarkUtility
{
	/// <summary>
	/// Queries the workload results of a benchmark document and adds the benchmark's scores to it.
	/// </summary>
	internal class ResultBuilder : IResultBuilder
	{
		/// <summary>
		/// An empty benchmark element until SetBenchmarkXml; all methods then read and change the
		/// element given.
		/// </summary>
		private XElement m_Benchmark = new XElement("benchmark");

		internal ResultBuilder()
		{
		}

		public void SetBenchmarkXml(XElement resultXml)
		{
			m_Benchmark = resultXml;
		}

		public XElement GetBenchmarkXml()
		{
			return m_Benchmark;
		}

		#region Workload results

		public IEnumerable<XElement> QueryWorkloadResultXmls(string set, string workload)
		{
			// Every repeat of every matching workload in every matching set, or an empty sequence
			// when none matches.
			return FindWorkloads(set, workload).Elements("results").Elements("result");
		}

		public IEnumerable<string> QueryWorkloadPrimaryResultValueStrings(string set, string workload)
		{
			// Results without a primary_result are skipped, so the count can be less than the
			// number of repeats.
			return QueryWorkloadResultXmls(set, workload).Elements("primary_result").Select(result => result.Value);
		}

		public IEnumerable<double> QueryWorkloadPrimaryResultValues(string set, string workload)
		{
			// A value that does not parse becomes NaN instead of being dropped, so positions match
			// the strings.
			return QueryWorkloadPrimaryResultValueStrings(set, workload).Select(value => ResultValueConversion.ParseToDouble(value, double.NaN));
		}

		public string QueryWorkloadPrimaryResultUnit(string set, string workload)
		{
			// The unit of the first primary result that has one, or null.
			return QueryWorkloadResultXmls(set, workload).Elements("primary_result").Attributes("unit").Select(unit => unit.Value).FirstOrDefault();
		}

		public IEnumerable<XElement> QueryWorkloadSecondaryResultXmls(string set, string workload, string quantity)
		{
			// Only secondary results whose quantity attribute equals the quantity given are kept.
			return QueryWorkloadResultXmls(set, workload).Elements("secondary_results").Elements("secondary_result")
				.Where(result => (string)result.Attribute("quantity") == quantity);
		}

		public IEnumerable<string> QueryWorkloadSecondaryResultValueStrings(string set, string workload, string quantity)
		{
			return QueryWorkloadSecondaryResultXmls(set, workload, quantity).Select(result => result.Value);
		}

		public IEnumerable<double> QueryWorkloadSecondaryResultValues(string set, string workload, string quantity)
		{
			return QueryWorkloadSecondaryResultValueStrings(set, workload, quantity).Select(value => ResultValueConversion.ParseToDouble(value, double.NaN));
		}

		public string QueryWorkloadSecondaryResultUnit(string set, string workload, string quantity)
		{
			return QueryWorkloadSecondaryResultXmls(set, workload, quantity).Attributes("unit").Select(unit => unit.Value).FirstOrDefault();
		}

		/// <summary>
		/// Adds a compound result of a quantity to a workload, in place of the one it had.
		/// </summary>
		public void AddCompoundWorkloadResult(string set, string workload, string quantity, double value, double? residual)
		{
			// The set and workload must exist, since First throws when nothing matches; only the
			// first match is changed.
			XElement workloadXml = FindWorkloads(set, workload).First();
			FindCompoundResults(workloadXml, quantity).Remove();

			XElement compound = new XElement("compound_result",
				new XElement("quantity", quantity),
				new XElement("value", ResultValueConversion.FormatStandardResult(value)));
			if (residual.HasValue)
			{
				compound.Add(new XElement("residual", ResultValueConversion.FormatStandardResult(residual.Value)));
			}
			workloadXml.Add(compound);
		}

		/// <summary>
		/// Reads a compound result. The unit is the quantity's unit in the workload's results, null when they have none.
		/// </summary>
		public bool QueryCompoundWorkloadResult(string set, string workload, string quantity, out double value, out double? residual, out string unit)
		{
			value = 0;
			residual = null;
			unit = null;

			// The first compound result of the quantity among all matching workloads.
			XElement compound = FindWorkloads(set, workload).SelectMany(workloadXml => FindCompoundResults(workloadXml, quantity)).FirstOrDefault();
			if (compound == null)
			{
				return false;
			}

			value = ResultValueConversion.ParseToDouble(compound.Element("value"), 0);
			if (compound.Element("residual") != null)
			{
				residual = ResultValueConversion.ParseToDouble(compound.Element("residual").Value);
			}

			IEnumerable<XElement> results = QueryWorkloadResultXmls(set, workload);
			// Primary results come before secondary ones, and the first result of that quantity
			// with a unit gives the unit; true is returned even when no unit is found.
			unit = results.Elements("primary_result")
				.Concat(results.Elements("secondary_results").Elements("secondary_result"))
				.Where(result => (string)result.Attribute("quantity") == quantity)
				.Attributes("unit").Select(attribute => attribute.Value).FirstOrDefault();
			return true;
		}

		#endregion

		#region Benchmark results

		[Obsolete("Use AddResult(..., XElement) instead")]
		public void AddResult(string name, string status, long value, string unit, double? residual, IEnumerable<string> sets)
		{
			// The obsolete overloads build a sets element of set names only, without workloads or
			// quantities.
			AddResult(name, status, ResultValueConversion.FormatStandardResult(value), unit, residual, BuildSets(sets));
		}

		[Obsolete("Use AddResult(..., XElement) instead")]
		public void AddResult(string name, string status, double value, string unit, double? residual, IEnumerable<string> sets)
		{
			AddResult(name, status, ResultValueConversion.FormatStandardResult(value), unit, residual, BuildSets(sets));
		}

		public void AddResult(string name, string status, long value, string unit, double? residual, XElement sets)
		{
			AddResult(name, status, ResultValueConversion.FormatStandardResult(value), unit, residual, sets);
		}

		public void AddResult(string name, string status, double value, string unit, double? residual, XElement sets)
		{
			AddResult(name, status, ResultValueConversion.FormatStandardResult(value), unit, residual, sets);
		}

		// Adds a result in place of the one of the same name.
		private void AddResult(string name, string status, string value, string unit, double? residual, XElement sets)
		{
			// The results container is created on the first add.
			XElement results = m_Benchmark.Element("results");
			if (results == null)
			{
				results = new XElement("results");
				m_Benchmark.Add(results);
			}
			// A result of the same name is removed first, so each name stays unique.
			FindResults(name).Remove();

			// Status and unit are written even when null, as empty elements that QueryResult then
			// reads back as empty strings.
			XElement result = new XElement("result",
				new XElement("name", name),
				new XElement("status", status),
				new XElement("value", value),
				new XElement("unit", unit));
			if (residual.HasValue)
			{
				result.Add(new XElement("residual", ResultValueConversion.FormatStandardResult(residual.Value)));
			}
			// Adding null adds nothing; a sets element that already has a parent is cloned by the
			// Add.
			result.Add(sets);
			results.Add(result);
		}

		private static XElement BuildSets(IEnumerable<string> sets)
		{
			return new XElement("sets", sets.Select(set => new XElement("set", new XElement("name", set))));
		}

		/// <summary>
		/// Adds the values of a workload's quantity to a sets element, with the set and workload elements it needs.
		/// </summary>
		public void AddResultSet(XElement sets, string setName, string workloadName, string quantity, string unit, double compoundResult, double residual, double[] resultValues)
		{
			// Reuses a set or workload of the same name, so calls for one workload gather their
			// quantities under one element; the same quantity added twice gives two quantity
			// elements, and the queries read the first.
			XElement set = FindOrAdd(sets, "set", setName);
			XElement workload = FindOrAdd(set, "workload", workloadName);
			workload.Add(new XElement("quantity",
				new XElement("name", quantity),
				new XElement("unit", unit),
				new XElement("compound_result", ResultValueConversion.FormatStandardResult(compoundResult)),
				new XElement("residual", ResultValueConversion.FormatStandardResult(residual)),
				resultValues.Select(value => new XElement("value", ResultValueConversion.FormatStandardResult(value)))));
		}

		public IEnumerable<string> QueryResultNames()
		{
			// Names in document order.
			return m_Benchmark.Elements("results").Elements("result").Elements("name").Select(name => name.Value);
		}

		/// <summary>
		/// Reads a result; all are null when there is no result of that name.
		/// </summary>
		public void QueryResult(string name, out string status, out string value, out string unit, out string residual)
		{
			// Only the first result of the name is read, and an element it lacks reads as null.
			XElement result = FindResults(name).FirstOrDefault();
			status = result == null ? null : (string)result.Element("status");
			value = result == null ? null : (string)result.Element("value");
			unit = result == null ? null : (string)result.Element("unit");
			residual = result == null ? null : (string)result.Element("residual");
		}

		public IEnumerable<string> QueryResultSets(string resultName)
		{
			return FindResultSets(resultName).Elements("name").Select(name => name.Value);
		}

		public IEnumerable<string> QueryResultSetWorkloads(string resultName, string setName)
		{
			return FindResultWorkloads(resultName, setName).Elements("name").Select(name => name.Value);
		}

		public IEnumerable<string> QueryResultSetWorkloadQuantities(string resultName, string setName, string workloadName)
		{
			return FindResultWorkloads(resultName, setName).Where(workload => (string)workload.Element("name") == workloadName)
				.Elements("quantity").Elements("name").Select(name => name.Value);
		}

		/// <summary>
		/// Reads the values of a quantity; the unit, compound result and residual are null and the values empty when it is not there.
		/// </summary>
		public void QueryResultSetWorkloadResults(string resultName, string setName, string workloadName, string quantity, out string unit, out double? compoundResult, out double? residual, out double[] resultValues)
		{
			// The first quantity of that name in the first matching workload of the named set and
			// result.
			XElement quantityXml = FindResultWorkloads(resultName, setName).Where(workload => (string)workload.Element("name") == workloadName)
				.Elements("quantity").FirstOrDefault(element => (string)element.Element("name") == quantity);

			unit = null;
			compoundResult = null;
			residual = null;
			resultValues = new double[0];
			if (quantityXml != null)
			{
				unit = (string)quantityXml.Element("unit");
				compoundResult = ResultValueConversion.ParseToDouble((string)quantityXml.Element("compound_result"));
				residual = ResultValueConversion.ParseToDouble((string)quantityXml.Element("residual"));
				// Values that do not parse become NaN, keeping their places.
				resultValues = quantityXml.Elements("value").Select(value => ResultValueConversion.ParseToDouble(value.Value, double.NaN)).ToArray();
			}
		}

		#endregion

		private IEnumerable<XElement> FindWorkloads(string set, string workload)
		{
			// Names are compared with string equality, which is case-sensitive; an element with no
			// name child matches only a null name.
			return m_Benchmark.Elements("set").Where(setXml => (string)setXml.Element("name") == set)
				.Elements("workload").Where(workloadXml => (string)workloadXml.Element("name") == workload);
		}

		private static IEnumerable<XElement> FindCompoundResults(XElement workload, string quantity)
		{
			return workload.Elements("compound_result").Where(compound => (string)compound.Element("quantity") == quantity);
		}

		private IEnumerable<XElement> FindResults(string name)
		{
			return m_Benchmark.Elements("results").Elements("result").Where(result => (string)result.Element("name") == name);
		}

		private IEnumerable<XElement> FindResultSets(string resultName)
		{
			return FindResults(resultName).Elements("sets").Elements("set");
		}

		private IEnumerable<XElement> FindResultWorkloads(string resultName, string setName)
		{
			return FindResultSets(resultName).Where(set => (string)set.Element("name") == setName).Elements("workload");
		}

		private static XElement FindOrAdd(XElement parent, string elementName, string name)
		{
			// Finds a child by the text of its name element, or adds one with just that name.
			XElement element = parent.Elements(elementName).FirstOrDefault(child => (string)child.Element("name") == name);
			if (element == null)
			{
				element = new XElement(elementName, new XElement("name", name));
				parent.Add(element);
			}
			return element;
		}
	}
}

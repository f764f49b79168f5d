using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Minotec.BenchmarkUtility
{
	/// <summary>
	/// This interface provides a way to construct results, workloads and sets used for accessing them.
	/// </summary>
	public interface IResultBuilder
	{
		/// <summary>
		/// Set the XML that will be used as a base when starting to create results.
		/// This XML will be replaced with the XML of whatever is loaded in the result loader.
		/// </summary>
		/// <param name="resultXml"></param>
		void SetBenchmarkXml(XElement resultXml);

		/// <summary>
		/// Get the XML this result builder is operating on.
		/// </summary>
		/// <returns>A XElement that is result for a benchmark</returns>
		XElement GetBenchmarkXml();

		/// <summary>
		/// Get all the workload results in a set.
		/// </summary>
		/// <param name="set">The name of the set to look for workload results in</param>
		/// <param name="workload">The name of the workload to return</param>
		/// <returns>A XElement that is result for a workload</returns>
		IEnumerable<XElement> QueryWorkloadResultXmls(string set, string workload);

		/// <summary>
		/// Gets all the primary result value strings for a named workload in a set.
		/// </summary>
		/// <param name="set">The name of the set to look for workload results in</param>
		/// <param name="workload">The name of the workload to return</param>
		/// <returns>A collection of strings that are the primary results</returns>
		IEnumerable<string> QueryWorkloadPrimaryResultValueStrings(string set, string workload);
		
		/// <summary>
		/// Gets all the primary result values for a named workload in a set.
		/// </summary>
		/// <param name="set">The name of the set to look for workload results in</param>
		/// <param name="workload">The name of the workload to return</param>
		/// <returns>A collection of doubles that are the primary results</returns>
		IEnumerable<double> QueryWorkloadPrimaryResultValues(string set, string workload);

		/// <summary>
		/// Gets the primary result unit for a named workload in a set.
		/// </summary>
		/// <param name="set">The name of the set to look for workload results in</param>
		/// <param name="workload">The name of the workload to return</param>
		/// <returns>A string that is the primary result unit</returns>
		string QueryWorkloadPrimaryResultUnit(string set, string workload);

		/// <summary>
		/// Gets all the secondary results for a named workload in a set.
		/// </summary>
		/// <param name="set">The name of the set to look for workload results in</param>
		/// <param name="workload">The name of the workload to return</param>
		/// <param name="quantity">The name of the quantity to return</param>
		/// <returns>A XElement that is result for a quantity</returns>
		IEnumerable<XElement> QueryWorkloadSecondaryResultXmls(string set, string workload, string quantity);

		/// <summary>
		/// Gets all the secondary result values as string for a named workload in a set.
		/// </summary>
		/// <param name="set">The name of the set to look for workload results in</param>
		/// <param name="workload">The name of the workload to return</param>
		/// <param name="quantity">The name of the quantity to return</param>
		/// <returns>A collection of strings that are the secondary results</returns>
		IEnumerable<string> QueryWorkloadSecondaryResultValueStrings(string set, string workload, string quantity);
		
		/// <summary>
		/// Gets all the secondary results values for a named workload in a set.
		/// </summary>
		/// <param name="set">The name of the set to look for workload results in</param>
		/// <param name="workload">The name of the workload to return</param>
		/// <param name="quantity">The name of the quantity to return</param>
		/// <returns>A collection of doubles that are the secondary results</returns>
		IEnumerable<double> QueryWorkloadSecondaryResultValues(string set, string workload, string quantity);

		/// <summary>
		/// Gets the result unit of a secondary results for a named workload in a set.
		/// </summary>
		/// <param name="set">The name of the set to look for workload results in</param>
		/// <param name="workload">The name of the workload to return</param>
		/// <param name="quantity">The name of the quantity to return</param>
		/// <returns>A string that is the secondary result unit</returns>
		string QueryWorkloadSecondaryResultUnit(string set, string workload, string quantity);

		/// <summary>
		/// Add resuls for a compound workload.
		/// </summary>
		/// <param name="set">The name of the set</param>
		/// <param name="workload">The name of the workload</param>
		/// <param name="quantity">The shortname of the quantity</param>
		/// <param name="value">The compound result value</param>
		/// <param name="residual">The residual reading</param>
		void AddCompoundWorkloadResult (string set, string workload, string quantity, double value, double? residual);
		
		/// <summary>
		/// Get a compound workload result.
		/// </summary>
		/// <param name="set">The name of the set</param>
		/// <param name="workload">The name of the workload</param>
		/// <param name="quantity">The shortname of the quantity</param>
		/// <param name="value">The compound result value</param>
		/// <param name="residual">The residual reading</param>
		/// <param name="unit">The unit</param>
		/// <returns>True if compund result was found, false otherwise</returns>
		bool QueryCompoundWorkloadResult(string set, string workload, string quantity, out double value, out double? residual, out string unit);
		
		/// <summary>
		/// Add a benchmark primary result. Is used when user pushes "Save resutl"
		/// </summary>
		/// <param name="name">The benchmark name</param>
		/// <param name="status">Status of the benchmark, for example "VALID"</param>
		/// <param name="value">The result value</param>
		/// <param name="unit">Unit string</param>
		/// <param name="residual">The residual reading</param>
		/// <param name="sets">The workloads included in this primary result</param>
		[Obsolete("Use AddResult(..., XElement) instead")]
		void AddResult (string name, string status, long value, string unit, double? residual, IEnumerable<string> sets);

		/// <summary>
		/// Add a benchmark primary result. Is used when user pushes "Save resutl"
		/// </summary>
		/// <param name="name">The benchmark name</param>
		/// <param name="status">Status of the benchmark, for example "VALID"</param>
		/// <param name="value">The result value</param>
		/// <param name="unit">Unit string</param>
		/// <param name="residual">The residual reading</param>
		/// <param name="sets">The workloads included in this primary result</param>
		[Obsolete("Use AddResult(..., XElement) instead")]
		void AddResult (string name, string status, double value, string unit, double? residual, IEnumerable<string> sets);

		/// <summary>
		/// Add a benchmark primary result. This is the primary way of adding results.
		/// </summary>
		/// <param name="name">The benchmark name</param>
		/// <param name="status">Status of the benchmark, for example "VALID"</param>
		/// <param name="value">The result value</param>
		/// <param name="unit">Unit string</param>
		/// <param name="residual">The residual reading</param>
		/// <param name="sets">The workloads included in this primary result</param>
		void AddResult (string name, string status, long value, string unit, double? residual, XElement sets);

		/// <summary>
		/// Add a benchmark primary result. This is the primary way of adding results.
		/// </summary>
		/// <param name="name">The benchmark name</param>
		/// <param name="status">Status of the benchmark, for example "VALID"</param>
		/// <param name="value">The result value</param>
		/// <param name="unit">Unit string</param>
		/// <param name="residual">The residual reading</param>
		/// <param name="sets">The workloads included in this primary result</param>
		void AddResult (string name, string status, double value, string unit, double? residual, XElement sets);
		
		/// <summary>
		/// Add a workload score. Is used when user pushes "Save result"
		/// </summary>
		/// <param name="sets">The sets XElement where to add this set</param>
		/// <param name="setName">The set name</param>
		/// <param name="workloadName">Workload name</param>
		/// <param name="quantity">The quantityname</param>
		/// <param name="unit">The unit</param>
		/// <param name="compoundResult">The compound result value</param>
		/// <param name="residual">Residual value</param>
		/// <param name="resultValues">The result values to add</param>
		void AddResultSet (XElement sets, string setName, string workloadName, string quantity, string unit, double compoundResult, double residual, double[] resultValues);


		/// <summary>
		/// Get the name of all sets available in the loaded result.
		/// </summary>
		/// <returns>A list of names that are available to query.</returns>
		IEnumerable<string> QueryResultNames ();

		/// <summary>
		/// Query the primary score
		/// </summary>
		/// <param name="name">The primary score</param>
		/// <param name="status">Status (Valid, invalid)</param>
		/// <param name="value">The value as string (converted to string)</param>
		/// <param name="unit">The unit</param>
		/// <param name="residual">The residual value</param>
		void QueryResult (string name, out string status, out string value, out string unit, out string residual);

		/// <summary>
		/// Query the names of all sets
		/// </summary>
		/// <param name="resultName">The name of the result to get the information</param>
		/// <returns>An IEnumerable of all the set names on that result</returns>
		IEnumerable<string> QueryResultSets (string resultName);

		/// <summary>
		/// Query the names of all workloads in a set
		/// </summary>
		/// <param name="resultName">The name of the result</param>
		/// <param name="setName">The name of the set</param>
		/// <returns>An IEnumerable of all the workload names in that set</returns>
		IEnumerable<string> QueryResultSetWorkloads (string resultName, string setName);

		/// <summary>
		/// Query the names of all quantities in a specific workload in a specific set in a specific result
		/// </summary>
		/// <param name="resultName">The name of the result</param>
		/// <param name="setName">The name of the set</param>
		/// <param name="workloadName">The name of the workload</param>
		/// <returns>An IEnumerable of all the quantity names in the request space</returns>
		IEnumerable<string> QueryResultSetWorkloadQuantities (string resultName, string setName, string workloadName);

		/// <summary>
		/// Gets all the results for a named quantity in a named workload in a named set in a named result
		/// </summary>
		/// <param name="resultName">The name of the result</param>
		/// <param name="setName">The name of the set</param>
		/// <param name="workloadName">The name of the workload</param>
		/// <param name="quantity">The name of the quantity</param>
		/// <param name="unit">The unit</param>
		/// <param name="compoundResult">The compound result</param>
		/// <param name="residual">The residual value</param>
		/// <param name="resultValues">All the result values in an array</param>
		void QueryResultSetWorkloadResults (string resultName, string setName, string workloadName, string quantity, out string unit, out double? compoundResult, out double? residual, out double[] resultValues);
	}
}

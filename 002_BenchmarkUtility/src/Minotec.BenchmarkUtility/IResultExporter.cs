using System.Collections.Generic;
using System.Xml.Linq;

namespace Minotec.BenchmarkUtility
{
	/// <summary>
	/// Determines which parts of the result XML are included during export.
	/// </summary>
	public enum ResultExporterDetailLevel
	{
		/// <summary>Nothing at all</summary>
		None					= 0,
		/// <summary>Overall score</summary>
		Scores					= (1 << 0),
		/// <summary>Only compound workload results</summary>
		PrimaryResults			= (1 << 1),
		/// <summary>Only workload quantity results</summary>
		SecondaryResults		= (1 << 2),
		/// <summary>Detailed workload results</summary>
		Log						= (1 << 3),
		/// <summary>Full system information</summary>
		SystemInfo				= (1 << 4),
		/// <summary>Only indices</summary>
		RepeatIndices			= (1 << 5),
		/// <summary>Only benchmark name and version information</summary>
		BenchmarkInfo			= (1 << 6),
		/// <summary>Overall score, compound workload results only.</summary>
		ScoresPrimaryResults	= Scores | PrimaryResults,
		/// <summary>Overall score, compound and detailed workload results only.</summary>
		ScoresPrimarySecondaryResults = Scores | PrimaryResults | SecondaryResults,
		/// <summary>Everything</summary>
		All						= Scores | PrimaryResults | SecondaryResults | Log | SystemInfo | RepeatIndices | BenchmarkInfo,
		/// <summary>Default programmatic export</summary>
		Default					= All & ~(Log | SecondaryResults)
	}	

	/// <summary>
	/// The details flags choose which parts of the result XML each export keeps.
	/// </summary>
	public interface IResultExporter
	{
		/// <summary>
		/// resultTags is keyed by XElement, which compares by reference, so a tag is found only for
		/// the same instances passed in results, not for equal copies.
		/// </summary>
		XElement Export(IEnumerable<XElement> results, Dictionary<XElement, string> resultTags, ResultExporterDetailLevel details);
		/// <summary>
		/// With Default, 127 &amp; ~(8 | 4) = 115: everything except Log and SecondaryResults.
		/// </summary>
		XElement Export(XElement result, ResultExporterDetailLevel details);
	}
}

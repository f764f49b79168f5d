/*
 * Reads named values from settings XML as strings, string lists, longs, doubles or bools, and maps
 * names to data, archive, bin and temp file paths.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Minotec.BenchmarkUtility
{
	public interface ISettingsParser
	{
		string GetValue(string name);
		/// <summary>
		/// Each typed getter comes as a pair: one takes only the name, the other also takes a
		/// default value.
		/// </summary>
		string GetValue(string name, string defaultvalue);
		IEnumerable<string> GetValues(string name);
		long GetLongValue(string name);
		long GetLongValue(string name, long defaultvalue);
		double GetDoubleValue(string name);
		double GetDoubleValue(string name, double defaultvalue);
		bool GetBoolValue(string name);
		bool GetBoolValue(string name, bool defaultvalue);
		string GetDataFilePath(string name);
		string GetArchiveFilePath(string name);
		string GetBinFilePath(string name);
		string GetTempFilePath(string name);
		string GetUniqueTempFilePath(string name);

		/// <summary>
		/// The settings XML can be assigned as an element through Settings or as text through
		/// SetXml.
		/// </summary>
		XElement Settings { get; set; }
		void SetXml(string xml);
		string ToString();
		string ToNormalizedString();
	}
}

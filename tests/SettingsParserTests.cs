/*
 * Tests the settings parser on XML built from name/value pairs: typed getters with and without
 * defaults, path getters that join a file name onto a base-path setting, and the two string forms.
 * Parse wraps the pairs in a settings root and loads them with SetXml, which must run before any
 * getter is used.
 */
using System.Collections.Generic;
using System.IO;
using Minotec.BenchmarkUtility;
using Xunit;

namespace Tests
{
	public class SettingsParserTests
	{
		private static ISettingsParser Parse(string settings)
		{
			ISettingsParser parser = BenchmarkUtilityFactory.CreateSettingsParser();
			parser.SetXml("<settings>" + settings + "</settings>");
			return parser;
		}

		private static string Setting(string name, string value)
		{
			return "<setting><name>" + name + "</name><value>" + value + "</value></setting>";
		}

		[Fact]
		public void TypedGettersReadInvariantValuesAndDefaults()
		{
			// "count" appears twice, so the single-value getter gives the later value 4, while
			// GetValues keeps both values in document order.
			ISettingsParser parser = Parse(Setting("count", "3") + Setting("ratio", "1.5") + Setting("on", "true") + Setting("count", "4"));

			Assert.Equal(4, parser.GetLongValue("count"));
			Assert.Equal(new[] { "3", "4" }, parser.GetValues("count"));
			Assert.Equal(1.5, parser.GetDoubleValue("ratio"));
			Assert.True(parser.GetBoolValue("on"));
			// A missing name falls back to the given default, and without a default the getters
			// throw KeyNotFoundException.
			Assert.Equal(7, parser.GetLongValue("missing", 7));
			Assert.Equal("x", parser.GetValue("missing", "x"));
			Assert.Throws<KeyNotFoundException>(() => parser.GetValue("missing"));
			Assert.Throws<KeyNotFoundException>(() => parser.GetDoubleValue("missing"));
		}

		[Fact]
		public void PathsJoinTheirBasePaths()
		{
			ISettingsParser parser = Parse(Setting("base_binary_path", "/bin") + Setting("base_data_path", "/data") + Setting("base_temp_path", "/tmp")
				+ Setting("binary", "a.exe") + Setting("archive", "b.dat") + Setting("log", "c.log"));

			// Each path getter combines its own base setting with the named value, and archive
			// paths use the data base just as the data getter does.
			Assert.Equal(Path.Combine("/bin", "a.exe"), parser.GetBinFilePath("binary"));
			Assert.Equal(Path.Combine("/data", "b.dat"), parser.GetDataFilePath("archive"));
			Assert.Equal(Path.Combine("/data", "b.dat"), parser.GetArchiveFilePath("archive"));
			Assert.Equal(Path.Combine("/tmp", "c.log"), parser.GetTempFilePath("log"));

			// The unique path stays in the temp base folder and keeps the stem followed by an
			// underscore and the extension, yet it differs on each call.
			string unique = parser.GetUniqueTempFilePath("log");
			Assert.Equal("/tmp", Path.GetDirectoryName(unique));
			Assert.StartsWith("c_", Path.GetFileName(unique));
			Assert.EndsWith(".log", unique);
			Assert.NotEqual(unique, parser.GetUniqueTempFilePath("log"));
		}

		[Fact]
		public void EqualSettingsGiveEqualNormalizedStrings()
		{
			ISettingsParser first = Parse(Setting("b", "2") + Setting("a", "1"));
			ISettingsParser second = Parse(Setting("a", "1") + Setting("b", "2"));

			// ToString keeps the input order, so the same settings in a different order give
			// different text, while ToNormalizedString ignores order.
			Assert.NotEqual(first.ToString(), second.ToString());
			Assert.Equal(first.ToNormalizedString(), second.ToNormalizedString());
			Assert.True(first.ToString().Split('\n').Length > 2);

			// ToString output spans several lines and can be read back by SetXml.
			ISettingsParser copy = BenchmarkUtilityFactory.CreateSettingsParser();
			copy.SetXml(first.ToString());
			Assert.Equal("2", copy.GetValue("b"));
		}
	}
}

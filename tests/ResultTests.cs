/*
 * Checks that IResultBuilder and IApplicationInfoBuilder write scores, compound results and
 * application infos into a benchmark document and read them back. It also checks that
 * IResultExporter and ResultFormatter cut and combine such documents. RunDocument gives a run's
 * raw output with two sets, ScoredDocument passes it through both builders, and most tests start
 * from one of the two. Queries for names that are not there give empty sequences or null rather
 * than throwing. Numbers written by the builders come back as strings with five decimals, while
 * values already in the document keep their own text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Minotec.BenchmarkUtility;
using Minotec.BenchmarkUtility.Stubs;
using UiCore.Code;
using Xunit;

namespace Tests
{
	public class ResultTests
	{
		/// <summary>
		/// A benchmark document with two sets and their workloads' results, as a run leaves it.
		/// </summary>
		private static XElement RunDocument()
		{
			// GraphicsTest1 has two repeats with quantity and unit attributes and a secondary
			// quantity; PhysicsTest has one bare value with neither attribute.
			return XElement.Parse(@"<benchmark>
  <settings><setting><name>repeat_count</name><value>2</value></setting></settings>
  <set><name>GraphicsTests</name>
    <workload><name>GraphicsTest1</name>
      <settings><setting><name>binary</name><value>gt1.exe</value></setting></settings>
      <results>
        <result><repeat_index>0</repeat_index><primary_result quantity='fps' unit='fps'>60.50000</primary_result>
          <secondary_results><secondary_result quantity='frame_time' unit='ms'>16.50000</secondary_result></secondary_results>
          <log><entry t='1'>started</entry></log></result>
        <result><repeat_index>1</repeat_index><primary_result quantity='fps' unit='fps'>59.50000</primary_result>
          <secondary_results><secondary_result quantity='frame_time' unit='ms'>16.80000</secondary_result></secondary_results></result>
      </results>
    </workload>
  </set>
  <set><name>PhysicsTests</name>
    <workload><name>PhysicsTest</name>
      <results><result><repeat_index>0</repeat_index><primary_result>30</primary_result></result></results>
    </workload>
  </set>
</benchmark>");
		}

		/// <summary>
		/// The run document scored and described.
		/// </summary>
		private static XElement ScoredDocument()
		{
			IResultBuilder builder = BenchmarkUtilityFactory.CreateResultBuilder();
			builder.SetBenchmarkXml(RunDocument());
			// 60.5 and 59.5 average to 60.0, the compound value that is read back later.
			double[] fps = builder.QueryWorkloadPrimaryResultValues("GraphicsTests", "GraphicsTest1").ToArray();
			builder.AddCompoundWorkloadResult("GraphicsTests", "GraphicsTest1", "fps", fps.Average(), 0.5);
			XElement sets = new XElement("sets");
			builder.AddResultSet(sets, "GraphicsTests", "GraphicsTest1", "fps", "fps", fps.Average(), 0.5, fps);
			// A long score is written without decimals; the double score below gets five.
			builder.AddResult("3DMarkScore", "VALID", 4321L, "marks", null, sets);
			builder.AddResult("GraphicsScore", "VALID", 5000.25, "marks", 1.5, new XElement("sets"));

			IApplicationInfoBuilder info = BenchmarkUtilityFactory.CreateApplicationInfoBuilder();
			info.SetBenchmarkXml(builder.GetBenchmarkXml());
			info.AddInfo("preset", "performance");
			info.AddTimeInfo(ApplicationInfoName.BenchmarkFinishTime, new DateTime(2026, 12, 10, 12, 30, 15, DateTimeKind.Utc));
			info.AddInfoXml("options", "<options><option>1</option></options>");
			// A second value for the same setting replaces the first, leaving a single
			// user_setting element.
			info.AddUserSetting("resolution", "1280x720");
			info.AddUserSetting("resolution", "1920x1080");
			// With base /results the stored name is made relative to it, so
			// /results/run1/frames.csv becomes run1/frames.csv.
			info.AddFile(Path.Combine("/results", "run1", "frames.csv"), "/results", "Frames");
			// A path that is already relative is stored as given.
			info.AddFile("frames/frame_0042.png", "/results/output");
			return info.GetBenchmarkXml();
		}

		[Fact]
		public void ScoresAndInfosAreAddedToTheRunDocumentAndReadBack()
		{
			XElement document = ScoredDocument();
			IResultBuilder builder = BenchmarkUtilityFactory.CreateResultBuilder();
			builder.SetBenchmarkXml(document);

			// These strings keep the document's own text, trailing zeros included.
			Assert.Equal(new[] { "60.50000", "59.50000" }, builder.QueryWorkloadPrimaryResultValueStrings("GraphicsTests", "GraphicsTest1"));
			Assert.Equal("fps", builder.QueryWorkloadPrimaryResultUnit("GraphicsTests", "GraphicsTest1"));
			Assert.Equal(new[] { 16.5, 16.8 }, builder.QueryWorkloadSecondaryResultValues("GraphicsTests", "GraphicsTest1", "frame_time"));
			Assert.Equal("ms", builder.QueryWorkloadSecondaryResultUnit("GraphicsTests", "GraphicsTest1", "frame_time"));
			Assert.Equal(new[] { 30.0 }, builder.QueryWorkloadPrimaryResultValues("PhysicsTests", "PhysicsTest"));

			double value;
			double? residual;
			string unit;
			Assert.True(builder.QueryCompoundWorkloadResult("GraphicsTests", "GraphicsTest1", "fps", out value, out residual, out unit));
			Assert.Equal(60.0, value);
			Assert.Equal(0.5, residual);
			Assert.Equal("fps", unit);

			Assert.Equal(new[] { "3DMarkScore", "GraphicsScore" }, builder.QueryResultNames());
			string status, score, scoreUnit, scoreResidual;
			builder.QueryResult("3DMarkScore", out status, out score, out scoreUnit, out scoreResidual);
			// 4321 was added as a long and reads back without decimals; the missing residual stays
			// null.
			Assert.Equal(new[] { "VALID", "4321", "marks", null }, new[] { status, score, scoreUnit, scoreResidual });
			builder.QueryResult("GraphicsScore", out status, out score, out scoreUnit, out scoreResidual);
			// 5000.25 and 1.5 come back formatted with five decimals.
			Assert.Equal(new[] { "5000.25000", "1.50000" }, new[] { score, scoreResidual });

			Assert.Equal(new[] { "GraphicsTests" }, builder.QueryResultSets("3DMarkScore"));
			Assert.Equal(new[] { "GraphicsTest1" }, builder.QueryResultSetWorkloads("3DMarkScore", "GraphicsTests"));
			Assert.Equal(new[] { "fps" }, builder.QueryResultSetWorkloadQuantities("3DMarkScore", "GraphicsTests", "GraphicsTest1"));
			double? compound;
			double[] values;
			builder.QueryResultSetWorkloadResults("3DMarkScore", "GraphicsTests", "GraphicsTest1", "fps", out unit, out compound, out residual, out values);
			Assert.Equal("fps", unit);
			Assert.Equal(60.0, compound);
			Assert.Equal(new[] { 60.5, 59.5 }, values);

			IApplicationInfoBuilder info = BenchmarkUtilityFactory.CreateApplicationInfoBuilder();
			info.SetBenchmarkXml(document);
			Assert.Equal("performance", info.GetInfo("preset"));
			Assert.Equal(new DateTime(2026, 12, 10, 12, 30, 15, DateTimeKind.Utc), info.GetTimeInfo(ApplicationInfoName.BenchmarkFinishTime));
			// The time reads back as UTC, the kind it was added with.
			Assert.Equal(DateTimeKind.Utc, info.GetTimeInfo(ApplicationInfoName.BenchmarkFinishTime).Value.Kind);
			Assert.Equal("1", (string)info.GetInfoXml("options").Element("option"));
			Assert.Equal("1920x1080", info.GetUserSetting("resolution"));
			Assert.Single(document.Descendants("user_setting"));
			Assert.Equal(new[] { "run1/frames.csv", "frames/frame_0042.png" }, document.Element("application_info").Elements("file").Select(file => (string)file.Element("name")));
			Assert.Equal("Frames", (string)document.Element("application_info").Element("file").Element("display_name"));
		}

		[Fact]
		public void QueriesForNamesThatAreNotThereFindNothing()
		{
			IResultBuilder builder = BenchmarkUtilityFactory.CreateResultBuilder();
			builder.SetBenchmarkXml(ScoredDocument());

			// Missing names yield empty sequences or null, and none of these queries throws.
			Assert.Empty(builder.QueryWorkloadResultXmls("GraphicsTests", "NoSuchTest"));
			Assert.Null(builder.QueryWorkloadPrimaryResultUnit("NoSuchSet", "GraphicsTest1"));
			Assert.Empty(builder.QueryWorkloadSecondaryResultValues("GraphicsTests", "GraphicsTest1", "no_such_quantity"));
			Assert.Empty(builder.QueryResultSets("NoSuchScore"));

			string status, value, unit, residual;
			builder.QueryResult("NoSuchScore", out status, out value, out unit, out residual);
			Assert.Null(value);

			double? compound;
			double[] values;
			// compound receives both the compound value and the residual here; only unit and
			// values are checked.
			builder.QueryResultSetWorkloadResults("3DMarkScore", "GraphicsTests", "GraphicsTest1", "no_such_quantity", out unit, out compound, out compound, out values);
			Assert.Null(unit);
			Assert.Empty(values);

			double compoundValue;
			// frame_time has secondary values but no compound result, so the query returns false.
			Assert.False(builder.QueryCompoundWorkloadResult("GraphicsTests", "GraphicsTest1", "frame_time", out compoundValue, out compound, out unit));

			IApplicationInfoBuilder info = BenchmarkUtilityFactory.CreateApplicationInfoBuilder();
			// An empty document has no application_info, and every getter returns null.
			info.SetBenchmarkXml(new XElement("benchmark"));
			Assert.Null(info.GetInfo("preset"));
			Assert.Null(info.GetInfoXml("options"));
			Assert.Null(info.GetTimeInfo("benchmark_finish_time"));
			Assert.Null(info.GetUserSetting("resolution"));
		}

		[Fact]
		public void CompoundResultsReplaceTheirQuantityAndMayHaveNoUnit()
		{
			IResultBuilder builder = BenchmarkUtilityFactory.CreateResultBuilder();
			builder.SetBenchmarkXml(RunDocument());
			// Adding the same quantity twice keeps only the second: value 30 with no residual.
			builder.AddCompoundWorkloadResult("PhysicsTests", "PhysicsTest", "score", 1, 0.1);
			builder.AddCompoundWorkloadResult("PhysicsTests", "PhysicsTest", "score", 30, null);

			double value;
			double? residual;
			string unit;
			Assert.True(builder.QueryCompoundWorkloadResult("PhysicsTests", "PhysicsTest", "score", out value, out residual, out unit));
			Assert.Equal(30, value);
			Assert.Null(residual);
			// PhysicsTest's result has no unit attribute, and the compound's unit reads back as
			// null.
			Assert.Null(unit);
			Assert.Single(builder.GetBenchmarkXml().Descendants("compound_result"));
		}

		[Fact]
		public void ObsoleteAddResultFormsNameTheirSets()
		{
			IResultBuilder builder = BenchmarkUtilityFactory.CreateResultBuilder();
			builder.SetBenchmarkXml(RunDocument());
			// These overloads take set names instead of a sets element.
			builder.AddResult("3DMarkScore", "VALID", 100L, "marks", null, new[] { "GraphicsTests", "PhysicsTests" });
			// A second result with the same name replaces its status, value, residual and sets.
			builder.AddResult("3DMarkScore", "INVALID", 200.5, "marks", 2.0, new[] { "PhysicsTests" });

			string status, value, unit, residual;
			builder.QueryResult("3DMarkScore", out status, out value, out unit, out residual);
			// 200.5 and 2.0 read back as 200.50000 and 2.00000.
			Assert.Equal(new[] { "INVALID", "200.50000", "2.00000" }, new[] { status, value, residual });
			Assert.Equal(new[] { "PhysicsTests" }, builder.QueryResultSets("3DMarkScore"));
			Assert.Single(builder.QueryResultNames());
		}

		[Fact]
		public void SystemInfoIsAddedAsInfosAndInFull()
		{
			LinuxSystemInfo systemInfo = new LinuxSystemInfo();
			systemInfo.Collect();
			IApplicationInfoBuilder info = BenchmarkUtilityFactory.CreateApplicationInfoBuilder();
			info.SetBenchmarkXml(new XElement("benchmark"));

			// Added twice, yet only one systeminfo element remains.
			info.AddSystemInfo(systemInfo);
			info.AddSystemInfo(systemInfo);

			Assert.Equal(systemInfo.GetCPUName(), info.GetInfo("system_cpu"));
			// The system info used here gives N/A for the graphics adapter.
			Assert.Equal("N/A", info.GetInfo("system_gpu"));
			Assert.Equal(systemInfo.GetOperatingSystem(), info.GetInfo("system_os"));
			// Memory is written as a whole number, which is why it parses as ulong.
			Assert.True(ulong.Parse(info.GetInfo("system_memory")) > 0);
			// The full system info sits under application_info/systeminfo as a SystemInfo element.
			XElement full = info.GetBenchmarkXml().Element("application_info").Element("systeminfo");
			Assert.Equal(systemInfo.GetCPUName(), (string)full.Element("SystemInfo").Element("CPU").Element("Name"));
			Assert.Single(info.GetBenchmarkXml().Descendants("systeminfo"));
		}

		[Fact]
		public void ExportKeepsWhatTheDetailLevelKeeps()
		{
			XElement document = ScoredDocument();
			IApplicationInfoBuilder info = BenchmarkUtilityFactory.CreateApplicationInfoBuilder();
			info.SetBenchmarkXml(document);
			LinuxSystemInfo systemInfo = new LinuxSystemInfo();
			systemInfo.Collect();
			info.AddSystemInfo(systemInfo);
			IResultExporter exporter = BenchmarkUtilityFactory.CreateResultExporter();

			// All returns a copy equal to the input, not the input itself.
			XElement all = exporter.Export(document, ResultExporterDetailLevel.All);
			Assert.True(XNode.DeepEquals(document, all));
			Assert.NotSame(document, all);

			XElement scores = exporter.Export(document, ResultExporterDetailLevel.ScoresPrimaryResults);
			Assert.NotNull(scores.Element("results"));
			// The two repeats of GraphicsTest1 and the one of PhysicsTest make three primary
			// results.
			Assert.Equal(3, scores.Descendants("primary_result").Count());
			Assert.Equal(2, scores.Descendants("compound_result").Count());
			foreach (string left in new[] { "secondary_results", "log", "systeminfo", "repeat_index", "application_info", "settings" })
			{
				Assert.Empty(scores.Descendants(left));
			}
			// Set and workload names survive, in document order.
			Assert.Equal(new[] { "GraphicsTests", "PhysicsTests" }, scores.Elements("set").Select(set => (string)set.Element("name")));
			Assert.Equal("GraphicsTest1", (string)scores.Element("set").Element("workload").Element("name"));

			// Default with the Scores flag removed drops the root results and the logs, but keeps
			// workload results, system info and repeat indices.
			XElement noScores = exporter.Export(document, ResultExporterDetailLevel.Default & ~ResultExporterDetailLevel.Scores);
			Assert.Null(noScores.Element("results"));
			Assert.Empty(noScores.Descendants("log"));
			Assert.NotEmpty(noScores.Descendants("systeminfo"));
			Assert.NotEmpty(noScores.Descendants("repeat_index"));
			Assert.NotEmpty(noScores.Descendants("results"));

			XElement systemInfoOnly = exporter.Export(document, ResultExporterDetailLevel.Scores | ResultExporterDetailLevel.SystemInfo);
			// application_info keeps only its systeminfo child.
			Assert.Equal(new[] { "systeminfo" }, systemInfoOnly.Element("application_info").Elements().Select(element => element.Name.LocalName));
			Assert.Empty(systemInfoOnly.Descendants("settings"));
		}

		[Fact]
		public void SeveralResultsAreExportedUnderOneRootWithTheirTags()
		{
			XElement first = ScoredDocument();
			XElement second = RunDocument();
			IResultExporter exporter = BenchmarkUtilityFactory.CreateResultExporter();

			// Only documents in the dictionary get a tag attribute, and None drops the primary
			// results.
			XElement tagged = exporter.Export(new[] { first, second }, new Dictionary<XElement, string> { { second, "second.xml" } }, ResultExporterDetailLevel.None);
			Assert.Equal("benchmark_results", tagged.Name.LocalName);
			Assert.Equal(new string[] { null, "second.xml" }, tagged.Elements("benchmark").Select(result => (string)result.Attribute("tag")));
			Assert.Empty(tagged.Descendants("primary_result"));

			// A null tag dictionary is accepted.
			XElement untagged = exporter.Export(new[] { first, second }, null, ResultExporterDetailLevel.All);
			Assert.Equal(2, untagged.Elements("benchmark").Count());
		}

		[Fact]
		public void ResultFormatterFormatsResultFilesAndViewsThem()
		{
			XmlDocument first = XmlConversion.ToXmlDocument(ScoredDocument());
			XmlDocument second = XmlConversion.ToXmlDocument(RunDocument());
			ResultFormatter formatter = new ResultFormatter();

			// A single document keeps its own root and its log entries.
			formatter.Format(first);
			Assert.Equal("benchmark", formatter.Xml.DocumentElement.Name);
			Assert.NotNull(formatter.Xml.SelectSingleNode("//log"));

			// With file names given, each benchmark gets its name as a tag, in the order given.
			formatter.Format(new[] { first, second }, new[] { "first.3dmark-11-result", "second.3dmark-11-result" });
			Assert.Equal("benchmark_results", formatter.Xml.DocumentElement.Name);
			Assert.Equal("second.3dmark-11-result", formatter.Xml.SelectSingleNode("/benchmark_results/benchmark[2]/@tag").Value);

			// Without names, no tag attributes are written.
			formatter.Format(new[] { first, second });
			Assert.Null(formatter.Xml.SelectSingleNode("//@tag"));

			// The desktop's viewer is not there under Mono: the file is written, and opening it throws.
			DateTime before = DateTime.Now.AddSeconds(-1);
			Assert.Throws<Win32Exception>(() => formatter.View());
			// The newest matching temp file written since the cut-off is the one View wrote for
			// the last Format.
			string viewed = new DirectoryInfo(Path.GetTempPath()).GetFiles("3Dmark11_*.xml")
				.Where(file => file.LastWriteTime >= before).OrderBy(file => file.LastWriteTime).Last().FullName;
			// It holds both documents from the last Format.
			Assert.Equal(2, XElement.Load(viewed).Elements("benchmark").Count());
		}
	}
}

/*
 * Exercises the monitoring path of a benchmark run. BenchmarkRunMonitoring records run events and
 * sampled values into a MonitoringData, CsvWriter and CsvParser carry that data out and back, and
 * UiDataBuilder, UiEventsBuilder and UiDataUtil read it for display. The benchmark log is checked
 * as a second listener on the same run, and also on its own for folder rotation, buffering and
 * translation. Other tests pin the rules. Monitoring refuses Clear and a second BeginBenchmark
 * during a run, writer and parser refuse malformed input, and build errors reach
 * SimpleErrorHandler instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Minotec.BenchmarkUtility;
using Minotec.BenchmarkUtility.Monitoring;
using Minotec.BenchmarkUtility.Stubs;
using Minotec.BenchmarkUtility.Utilities.ErrorHandling;
using Xunit;

namespace Tests
{
	public class MonitoringTests
	{
		/// <summary>
		/// Builds event arguments that hold only a type, after Clear has reset the other fields.
		/// </summary>
		private static BenchmarkRunEventArgs Args(BenchmarkRunEventArgs.Type type)
		{
			BenchmarkRunEventArgs args = new BenchmarkRunEventArgs();
			args.Clear();
			args.m_Type = type;
			return args;
		}

		private static string NewFolder()
		{
			// The GUID in N format gives a folder no other run shares, so folders left by earlier
			// tests never count in the rotation checks.
			string folder = Path.Combine(Path.GetTempPath(), "logs_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		[Fact]
		public void ARunIsMonitoredWrittenToCsvReadBackAndLogged()
		{
			// One set with two workloads; the first workload also carries a work_extra setting.
			XElement benchmark = Definition.Benchmark(Definition.Settings(),
				Definition.Set("Pcm8VideoChat", null,
					Definition.Workload("Pcm8VideoChatVideoPlayback1", "prime_limit", "20000", "work_extra", "true"),
					Definition.Workload("Pcm8VideoChatVideoEncoding", "prime_limit", "400000")));
			MonitoringData data = new MonitoringData();
			// The third argument shows up in the names of sampled series, as the :S20 suffix
			// checked below.
			BenchmarkRunMonitoring monitoring = new BenchmarkRunMonitoring(data, new LinuxSystemInfo(), 20);
			IBenchmarkLog log = BenchmarkUtilityFactory.CreateBenchmarkLog();
			log.BeginBenchmark(NewFolder(), "run", "benchmark.log", false, 3, null);

			IBenchmarkRun run = BenchmarkUtilityFactory.CreateBenchmarkRun();
			run.SetBenchmarkXml(benchmark);
			// Both listeners receive each event of the same run, so the monitoring data and the
			// log describe one sequence.
			run.OnBenchmarkRunEvent += monitoring.BenchmarkRunEvent;
			run.OnBenchmarkRunEvent += (sender, args) => log.AddRunEvent(args);
			run.Run();
			log.EndBenchmark();
			// Allowed here because EndBenchmark has been seen; during a run Clear throws, as the
			// next test shows.
			monitoring.Clear();

			// The event series has a slot for every sample, null where no event happened, so empty
			// slots are dropped before parsing.
			List<Event> events = data.Series[EventSeriesKey.Instance].Samples.Where(sample => sample != null).Select(sample => new Event(sample)).ToList();
			Assert.Equal(BenchmarkRunEventArgs.Type.BeginBenchmark, events.First().Type);
			Assert.Equal(BenchmarkRunEventArgs.Type.EndBenchmark, events.Last().Type);
			Event encoding = events.First(ev => ev.Type == BenchmarkRunEventArgs.Type.BeginWorkloadWork && ev.Workload == WorkloadType.Pcm8VideoChatVideoEncoding);
			// Same rather than Equal: the set must be the shared enum instance itself.
			Assert.Same(WorkloadSetTypeEnum.Pcm8VideoChat, encoding.WorkloadSet);
			Series cpu = data.Series.Values.Single(series => series.VariableType == VariableType.ProcessorCoreClockFrequency);
			// The name is built from data source, variable, two zero fields and the sampling value
			// given to the constructor.
			Assert.Equal("RootCollector/ProcessorCoreClockFrequency/0/0:S20", cpu.Name);
			Assert.Equal(2, data.Series.Values.Count(series => series.Key is GpuSeriesKey));

			MemoryStream csv = new MemoryStream();
			new CsvWriter(csv, data).Write();
			MonitoringData readBack = new CsvParser(new MemoryStream(csv.ToArray())).Read().Data;
			// Series order may differ after reading, so the names are compared sorted.
			Assert.Equal(data.Series.Values.Select(series => series.Name).OrderBy(name => name), readBack.Series.Values.Select(series => series.Name).OrderBy(name => name));
			Assert.Equal(data.SampleCount, readBack.SampleCount);
			foreach (Series series in data.Series.Values)
			{
				Series other = readBack.Series.Values.Single(candidate => candidate.Name == series.Name);
				// Every slot is compared, so null slots must also come back as null.
				Assert.Equal(Enumerable.Range(0, data.SampleCount).Select(series.GetValue), Enumerable.Range(0, data.SampleCount).Select(other.GetValue));
			}

			// Keeps only the samples between the BeginSetWork and EndSetWork events.
			UiDataParameters work = new UiDataParameters();
			work.EventTypeKeepStart = BenchmarkRunEventArgs.Type.BeginSetWork;
			work.EventTypeKeepEnd = BenchmarkRunEventArgs.Type.EndSetWork;
			work.SetUiDataType(VariableType.CpuFrequency);
			List<double> times = new List<double>();
			List<double> frequencies = new List<double>();
			new UiDataBuilder(work, readBack).Build((builder, sampleIndex, timeSeconds, sampleValue) =>
			{
				times.Add(timeSeconds);
				// A time is collected even when the slot has no value, so only the frequencies
				// list skips empty slots.
				if (sampleValue != null)
				{
					frequencies.Add(sampleValue.Value);
				}
				return true;
			});
			Assert.NotEmpty(frequencies);
			Assert.Equal(times.OrderBy(time => time), times);
			// Run time at the slot of the first BeginSetWork event; the first time handed to the
			// callback must equal it, so the window opens on that event's own slot.
			double beginWork = readBack.Series[RunTimeSeriesKey.Instance].GetDoubleValue(readBack.Series[EventSeriesKey.Instance].Samples.IndexOf(readBack.Series[EventSeriesKey.Instance].Samples.First(sample => sample != null && sample.StartsWith("BeginSetWork")))).Value;
			Assert.Equal(beginWork, times.First());

			List<BenchmarkRunEventArgs.Type> workEvents = new List<BenchmarkRunEventArgs.Type>();
			new UiEventsBuilder(work, readBack).GetEvents((builder, sampleIndex, timeSeconds, monitoringEvent) =>
			{
				if (monitoringEvent.Type != BenchmarkRunEventArgs.Type.Unknown)
				{
					workEvents.Add(monitoringEvent.Type);
				}
				return true;
			});
			Assert.Equal(BenchmarkRunEventArgs.Type.BeginSetWork, workEvents.First());
			Assert.Equal(BenchmarkRunEventArgs.Type.EndSetWork, workEvents.Last());
			Assert.Contains(BenchmarkRunEventArgs.Type.BeginWorkloadWorkExtra, workEvents);
			// The window ends at EndSetWork, and BeginSetDeinit is expected to fall outside it.
			Assert.DoesNotContain(BenchmarkRunEventArgs.Type.BeginSetDeinit, workEvents);

			// Clears the start event before asking which display types hold data; three are
			// expected, in this order.
			work.EventTypeKeepStart = null;
			Assert.Equal(new[] { VariableType.CpuFrequency, VariableType.GpuCoreClock, VariableType.GpuMemoryClock },
				UiDataUtil.GetDataTypesWithData(readBack, work).Select(type => type.VariableType));

			string logged = File.ReadAllText(log.CurrentLogPath);
			// Each log line is the event type followed by the set and, for workload events, the
			// workload name, and ends with Environment.NewLine.
			Assert.StartsWith("BeginBenchmark" + Environment.NewLine + "BeginSet Pcm8VideoChat" + Environment.NewLine, logged);
			Assert.Contains("EndWorkloadWork Pcm8VideoChat Pcm8VideoChatVideoEncoding" + Environment.NewLine, logged);
			Assert.EndsWith("EndBenchmark" + Environment.NewLine, logged);
		}

		[Fact]
		public void MonitoringRulesTheRunEventsMustKeep()
		{
			MonitoringData data = new MonitoringData();
			BenchmarkRunMonitoring monitoring = new BenchmarkRunMonitoring(data, new LinuxSystemInfo(), 10);

			// After BeginBenchmark the run is open, and both Clear and a second BeginBenchmark
			// throw InvalidOperationException.
			monitoring.BenchmarkRunEvent(this, Args(BenchmarkRunEventArgs.Type.BeginBenchmark));
			Assert.Throws<InvalidOperationException>(() => monitoring.Clear());
			Assert.Throws<InvalidOperationException>(() => monitoring.BenchmarkRunEvent(this, Args(BenchmarkRunEventArgs.Type.BeginBenchmark)));

			// Log events are not written to the event series: only begin and end events appear in
			// it below.
			foreach (BenchmarkRunEventArgs.Type logType in new[] { BenchmarkRunEventArgs.Type.BenchmarkRunLog, BenchmarkRunEventArgs.Type.BenchmarkRunVerboseLog,
				BenchmarkRunEventArgs.Type.WorkloadLog, BenchmarkRunEventArgs.Type.WorkloadVerboseLog })
			{
				monitoring.BenchmarkRunEvent(this, Args(logType));
			}
			monitoring.BenchmarkRunEvent(this, Args(BenchmarkRunEventArgs.Type.EndBenchmark));
			monitoring.Clear();
			// A BeginSet that arrives after Clear, with no BeginBenchmark before it, adds nothing.
			monitoring.BenchmarkRunEvent(this, Args(BenchmarkRunEventArgs.Type.BeginSet));

			// The refused second BeginBenchmark still stored its sample before throwing, which is
			// why there are two entries.
			Assert.Equal(new[] { "BeginBenchmark:::0:0", "BeginBenchmark:::0:0", "EndBenchmark:::0:0" }, data.Series[EventSeriesKey.Instance].Samples);
			// No processor clock series is expected here, unlike the full run in the first test.
			Assert.DoesNotContain(data.Series.Values, series => series.VariableType == VariableType.ProcessorCoreClockFrequency);
		}

		[Fact]
		public void CsvThatCanNotBeReadOrWrittenIsRefused()
		{
			// A quoted field that is never closed.
			byte[] badQuotes = Encoding.UTF8.GetBytes("\"BM/RunTimeSeconds:E\"\r\n\"1.0\r\n");
			Assert.Throws<ArgumentException>(() => new CsvParser(new MemoryStream(badQuotes)).Read());

			MonitoringData data = new MonitoringData();
			data.AddSample(0, new GpuSeriesKey(new SamplingInfo(10), DataSourceType.RootCollector, VariableType.GpuLoad, "GPU:0"), "1");
			// A GPU series without a run-time series cannot be written.
			Assert.Throws<ArgumentException>(() => new CsvWriter(new MemoryStream(), data).Write());
			data.AddSample(0, RunTimeSeriesKey.Instance, "0");
			// Each slot of a series takes one sample, so a second value for slot 0 is refused.
			Assert.Throws<ArgumentException>(() => data.AddSample(0, RunTimeSeriesKey.Instance, "1"));
		}

		[Fact]
		public void SamplesKeepTheirSlotsAndQuotedSeparatorsThroughCsv()
		{
			MonitoringData data = new MonitoringData();
			// Samples may arrive out of order; slot 1 is never set and reads as null.
			data.AddSample(2, RunTimeSeriesKey.Instance, "2.000");
			data.AddSample(0, RunTimeSeriesKey.Instance, "0.000");
			data.AddSample(1, EventSeriesKey.Instance, "a;b");
			Assert.Equal(new[] { "0.000", null, "2.000" }, data.Series[RunTimeSeriesKey.Instance].Samples);

			MemoryStream csv = new MemoryStream();
			new CsvWriter(csv, data).Write();
			MonitoringData readBack = new CsvParser(new MemoryStream(csv.ToArray())).Read().Data;
			// A value that holds a semicolon survives both writing and parsing.
			Assert.Equal("a;b", readBack.Series[EventSeriesKey.Instance].GetValue(1));
		}

		[Fact]
		public void DataThatCanNotBeBuiltIsHandedToTheErrorHandler()
		{
			MonitoringData data = new MonitoringData();
			MonitoringDataManager manager = new MonitoringDataManager(data);
			SamplingInfo sampling = new SamplingInfo(SamplingInfoTypeEnum.SLEEP, 10);
			// Two GPU core clock series that differ only in the GPU name.
			manager.AddSamples(new Dictionary<SeriesKey, string>
			{
				{ new GpuSeriesKey(sampling, DataSourceType.RootCollector, VariableType.GpuCoreClock, "GPU A"), "100" },
				{ new GpuSeriesKey(sampling, DataSourceType.RootCollector, VariableType.GpuCoreClock, "GPU B"), "200" }
			});
			UiDataParameters parameters = new UiDataParameters();
			parameters.SetUiDataType(VariableType.GpuCoreClock);

			List<Error> errors = new List<Error>();
			Minotec.BenchmarkUtility.ErrorEventHandler handler = error => errors.Add(error);
			SimpleErrorHandler.Instance.OnError += handler;
			try
			{
				// Build does not throw here; its failure to choose between the two matching series
				// reaches the handler instead.
				new UiDataBuilder(parameters, data).Build((builder, sampleIndex, timeSeconds, sampleValue) => true);
			}
			finally
			{
				// The handler is removed even if Build throws, so the shared error handler does
				// not keep it for later tests.
				SimpleErrorHandler.Instance.OnError -= handler;
			}

			// Exactly one error is reported for the failed build.
			Error handled = errors.Single();
			Assert.Equal("unknown_generic_error", handled.MessageCodeString);
			Assert.Equal("Error processing monitoring data", handled.ShortHelpfulMessage);
			Assert.Contains("More than one series matching", handled.LongDetailedError);
			Assert.Equal(ErrorVisualization.Notification, handled.Visualization);
		}

		private class Translator : IBenchmarkRunEventTranslator
		{
			public string Translate(BenchmarkRunEventArgs args)
			{
				// Only BeginSet gets a line; returning null for any other type leaves that event
				// out of the log, as the EndSet below shows.
				return args.m_Type == BenchmarkRunEventArgs.Type.BeginSet ? "Set " + args.m_Set + " begins" : null;
			}
		}

		[Fact]
		public void LogKeepsTheNewestLogsBuffersAndTranslates()
		{
			string logs = NewFolder();
			IBenchmarkLog log = BenchmarkUtilityFactory.CreateBenchmarkLog();
			List<string> raised = new List<string>();
			log.OnBenchmarkLogEvent += (sender, args) => raised.Add(args.Message);

			// No benchmark has begun yet, so there is no log file.
			Assert.Null(log.CurrentLogPath);
			// Raises the log event even though no file exists; the raised list below starts with
			// this entry.
			log.AddEntry("before");
			foreach (string name in new[] { "run1", "run2", "run3" })
			{
				// Each call starts a new run folder without ending the previous one; with 2 kept,
				// run1 is removed when run3 begins.
				log.BeginBenchmark(logs, name, "main.log", true, 2, new Translator());
			}
			Assert.Equal(new[] { "run2", "run3" }, Directory.GetDirectories(logs).Select(Path.GetFileName).OrderBy(name => name));
			Assert.Equal(Path.Combine(logs, "run3", "main.log"), log.CurrentLogPath);

			BenchmarkRunEventArgs beginSet = Args(BenchmarkRunEventArgs.Type.BeginSet);
			beginSet.m_Set = "Pcm8Writing";
			log.AddRunEvent(beginSet);
			log.AddRunEvent(Args(BenchmarkRunEventArgs.Type.EndSet));
			log.AddTimedEntry("timed");
			// Buffered: nothing reaches the file until EndBenchmark.
			Assert.Equal("", File.ReadAllText(log.CurrentLogPath));

			log.EndBenchmark();
			// After EndBenchmark the entry is raised but not written, so the file keeps two lines
			// and the path stays on run3.
			log.AddEntry("after");
			string[] lines = File.ReadAllLines(Path.Combine(logs, "run3", "main.log"));
			Assert.Equal("Set Pcm8Writing begins", lines[0]);
			// Timed entries are prefixed with hours, minutes, seconds and milliseconds.
			Assert.Matches(@"^\d\d:\d\d:\d\d\.\d\d\d timed$", lines[1]);
			Assert.Equal(2, lines.Length);
			Assert.Equal(new[] { "before", "Set Pcm8Writing begins", lines[1], "after" }, raised);
			Assert.Equal(Path.Combine(logs, "run3", "main.log"), log.CurrentLogPath);
		}
	}
}

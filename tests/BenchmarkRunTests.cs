/*
 * Runs whole benchmark definitions built by Definition and checks the stream of events, the
 * results left in the definition, and how failures, timeouts, cancellation and battery modes end a
 * run. Each run test goes through Run, which blocks until the run is over and collects every event
 * in order, and can let a test act on the live run from the handler. Results are then read with a
 * result builder given the same benchmark element. Two tests start Example.exe on its own to check
 * the lines it prints, and several need Linux: /bin/sh, /proc and mono.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Minotec.BenchmarkUtility;
using Minotec.BenchmarkUtility.Monitoring;
using Minotec.BenchmarkUtility.Stubs;
using Xunit;

namespace Tests
{
	public class BenchmarkRunTests
	{
		/// <summary>
		/// Runs benchmark to its end on the calling thread and returns its events in the order they
		/// were raised; systemInfo stays null unless a test passes one, and onEvent, when given,
		/// sees each event after it is recorded, together with the run so that it can cancel it.
		/// </summary>
		private static List<BenchmarkRunEventArgs> Run(XElement benchmark, Action<IBenchmarkRun, BenchmarkRunEventArgs> onEvent = null, ISystemInfo systemInfo = null)
		{
			List<BenchmarkRunEventArgs> events = new List<BenchmarkRunEventArgs>();
			IBenchmarkRun run = BenchmarkUtilityFactory.CreateBenchmarkRun();
			run.SetBenchmarkXml(benchmark);
			run.SystemInfo = systemInfo;
			run.OnBenchmarkRunEvent += (sender, args) =>
			{
				events.Add(args);
				if (onEvent != null)
				{
					onEvent(run, args);
				}
			};
			// Run returns only once the run has ended, which the next assertion checks, so the
			// list is complete when it is returned.
			run.Run();
			Assert.False(run.Running);
			return events;
		}

		/// <summary>
		/// Turns event types into their enum names, so that whole sequences can be compared with
		/// string arrays and checked with Contains.
		/// </summary>
		private static IEnumerable<string> Types(IEnumerable<BenchmarkRunEventArgs> events)
		{
			return events.Select(args => args.m_Type.ToString());
		}

		[Fact]
		public void RunsASetOfTwoWorkloadProcessesWithRepeats()
		{
			// Two repeats of the video chat set with system info collection on; the set holds two
			// workloads, playback with work_extra and encoding.
			XElement benchmark = Definition.Benchmark(Definition.Settings("repeat_count", "2", "enable_systeminfo_collect", "true"),
				Definition.VideoChat(null));

			List<BenchmarkRunEventArgs> events = Run(benchmark, null, new LinuxSystemInfo());

			// Events with an empty m_Workload are the benchmark and set level ones: system info is
			// collected once before the set, and the set's init, work and deinit happen once for
			// each repeat.
			List<string> setEvents = Types(events.Where(args => args.m_Workload == "")).ToList();
			List<string> repeat = new List<string> { "BeginSetInit", "EndSetInit", "BeginSetWork", "EndSetWork", "BeginSetDeinit", "EndSetDeinit" };
			Assert.Equal(new[] { "BeginBenchmark", "BeginSystemInfoCollect", "EndSystemInfoCollect", "BeginSet" }
				.Concat(repeat).Concat(repeat).Concat(new[] { "EndSet", "EndBenchmark" }), setEvents);

			// The first ten playback events are one repeat; work_extra adds BeginWorkloadWorkExtra
			// between BeginWorkloadWork and EndWorkloadWork.
			List<string> playback = Types(events.Where(args => args.m_Workload == "Pcm8VideoChatVideoPlayback1")).ToList();
			Assert.Equal(new[] { "BeginWorkloadSingleInit", "EndWorkloadSingleInit", "BeginWorkloadInit", "EndWorkloadInit",
				"BeginWorkloadWork", "BeginWorkloadWorkExtra", "EndWorkloadWork", "BeginWorkloadDeinit", "EndWorkloadDeinit", "WorkloadResult" },
				playback.Take(10));
			Assert.Equal(2, events.Count(args => args.m_Type == BenchmarkRunEventArgs.Type.WorkloadResult && args.m_Workload == "Pcm8VideoChatVideoEncoding"));
			// Results come in repeat order, repeat 0 of both workloads and then repeat 1, giving
			// 0, 0, 1, 1.
			Assert.Equal(new[] { 0, 0, 1, 1 }, events.Where(args => args.m_Type == BenchmarkRunEventArgs.Type.WorkloadResult).Select(args => args.m_RepeatIndex));
			Assert.All(events.Where(args => args.m_Set != ""), args => Assert.Equal(2, args.m_TotalRepeats));

			// The builder reads the results the run left in the same benchmark element; 2262 and
			// 9592 are the numbers of primes up to the prime_limit values 20000 and 100000, the
			// same in each repeat.
			IResultBuilder results = BenchmarkUtilityFactory.CreateResultBuilder();
			results.SetBenchmarkXml(benchmark);
			Assert.Equal(new[] { "2262", "2262" }, results.QueryWorkloadPrimaryResultValueStrings("Pcm8VideoChat", "Pcm8VideoChatVideoPlayback1"));
			Assert.Equal(new[] { 9592.0, 9592.0 }, results.QueryWorkloadPrimaryResultValues("Pcm8VideoChat", "Pcm8VideoChatVideoEncoding"));
			Assert.Equal(new[] { "0", "1" }, results.QueryWorkloadResultXmls("Pcm8VideoChat", "Pcm8VideoChatVideoEncoding").Select(result => (string)result.Element("repeat_index")));
		}

		[Fact]
		public void WorkloadSettingsOverrideSetSettingsWhichOverrideBenchmarkSettings()
		{
			// A limit of 10 at benchmark level, 100 in the Writing set's settings, 1000 on the
			// MusicToGo workload itself, and nothing of its own for CasualGaming.
			XElement benchmark = Definition.Benchmark(Definition.Settings("prime_limit", "10"),
				Definition.Set("Pcm8Writing", Definition.Settings("prime_limit", "100"), Definition.Workload("Pcm8Writing")),
				Definition.Set("Pcm8MusicToGo", null, Definition.Workload("Pcm8MusicToGo", "prime_limit", "1000")),
				Definition.Set("Pcm8CasualGaming", null, Definition.Workload("Pcm8CasualGaming")));

			Run(benchmark);

			IResultBuilder results = BenchmarkUtilityFactory.CreateResultBuilder();
			results.SetBenchmarkXml(benchmark);
			// 25, 168 and 4 are the prime counts up to 100, 1000 and 10, so each workload used its
			// nearest setting: the set's over the benchmark's, the workload's over the
			// benchmark's, and the benchmark's own for CasualGaming.
			Assert.Equal(new[] { "25" }, results.QueryWorkloadPrimaryResultValueStrings("Pcm8Writing", "Pcm8Writing"));
			Assert.Equal(new[] { "168" }, results.QueryWorkloadPrimaryResultValueStrings("Pcm8MusicToGo", "Pcm8MusicToGo"));
			Assert.Equal(new[] { "4" }, results.QueryWorkloadPrimaryResultValueStrings("Pcm8CasualGaming", "Pcm8CasualGaming"));
		}

		[Fact]
		public void MissingBinaryEndsTheRunWithAnError()
		{
			// The binary setting on the workload names a file that does not exist, so the first
			// step, SingleInit, fails.
			XElement benchmark = Definition.Benchmark(Definition.Settings(),
				Definition.Set("Pcm8Writing", null, Definition.Workload("Pcm8Writing", "binary", "Missing.exe")));

			List<BenchmarkRunEventArgs> events = Run(benchmark);

			// The Error event comes last, names the workload and the failed step, and no
			// EndBenchmark follows it.
			BenchmarkRunEventArgs last = events.Last();
			Assert.Equal(BenchmarkRunEventArgs.Type.Error, last.m_Type);
			Assert.Equal("Pcm8Writing", last.m_Workload);
			Assert.StartsWith("SingleInit failed", last.m_Message);
			Assert.DoesNotContain("EndBenchmark", Types(events));
		}

		[Fact]
		public void AWorkloadThatDoesNotSaluteIsKilled()
		{
			// The wrapper shell writes its own process id to this file and then execs sleep, so
			// the id stays that of the sleeping process, which never answers the run; with an
			// ipc_timeout of 500 the run gives up on it.
			string pidFile = Path.GetTempFileName();
			XElement benchmark = Definition.Benchmark(Definition.Settings(),
				Definition.Set("Pcm8Writing", null, Definition.Workload("Pcm8Writing", "ipc_timeout", "500",
					"workload_wrapper_binary", "/bin/sh", "workload_wrapper_arguments", "-c \"echo $$ > '" + pidFile + "'; exec sleep 60\"")));

			List<BenchmarkRunEventArgs> events = Run(benchmark);

			Assert.Equal(BenchmarkRunEventArgs.Type.Error, events.Last().m_Type);
			// The process must be gone from /proc within five seconds after the run ends, so it
			// was killed rather than left to sleep its 60 seconds.
			string process = "/proc/" + File.ReadAllText(pidFile).Trim();
			Assert.True(SpinWait.SpinUntil(() => !Directory.Exists(process), 5000));
		}

		[Fact]
		public void TheBrokerServerEndsWhenItsInputEndsDuringSettings()
		{
			// Example.exe is started alone, without a run, and receives only settings_begin before
			// its input is closed.
			Process process = new Process();
			process.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.exe");
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.RedirectStandardOutput = true;
			process.StartInfo.RedirectStandardInput = true;
			process.Start();
			process.StandardInput.WriteLine("settings_begin");
			process.StandardInput.Close();
			// Reading all output before waiting keeps a full output pipe from blocking the
			// process; ReadToEnd returns once the process closes its output.
			string output = process.StandardOutput.ReadToEnd();
			Assert.True(process.WaitForExit(30000));

			// It answers 1 Ready, then 901 Settings failed when its input ends, and still exits
			// with code 0.
			Assert.Equal(new[] { "1 Ready", "901 Settings failed" }, output.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
			Assert.Equal(0, process.ExitCode);
		}

		[Fact]
		public void WorkloadsThatWriteMuchToStandardErrorRun()
		{
			// The wrapper writes 200000 bytes of error lines to standard error before starting the
			// workload with mono; that is more than a Linux pipe buffer holds, so a piped standard
			// error that nobody reads would block the workload.
			XElement benchmark = Definition.Benchmark(Definition.Settings(),
				Definition.Set("Pcm8Writing", null, Definition.Workload("Pcm8Writing", "prime_limit", "10", "ipc_timeout", "10000",
					"workload_wrapper_binary", "/bin/sh", "workload_wrapper_arguments", "-c \"yes error | head -c 200000 >&2; exec mono '%PCMARK_WORKLOAD_BIN%'\"")));

			List<BenchmarkRunEventArgs> events = Run(benchmark);

			// The high ipc_timeout leaves time for that output; the run must still end normally
			// with one result.
			Assert.Equal(BenchmarkRunEventArgs.Type.EndBenchmark, events.Last().m_Type);
			Assert.Equal(1, events.Count(args => args.m_Type == BenchmarkRunEventArgs.Type.WorkloadResult));
		}

		[Fact]
		public void AllowFailGoesOnWithTheDefaultFailResult()
		{
			// Two repeats; Writing fails with a default_fail_result of 0, MusicToGo fails with
			// none, and CasualGaming runs normally after both.
			XElement benchmark = Definition.Benchmark(Definition.Settings("repeat_count", "2"),
				Definition.Set("Pcm8Writing", null,
					Definition.Workload("Pcm8Writing", "binary", "Missing.exe", "allow_fail", "true", "default_fail_result", "0")),
				Definition.Set("Pcm8MusicToGo", null, Definition.Workload("Pcm8MusicToGo", "prime_limit", "10", "binary", "Missing.exe", "allow_fail", "true")),
				Definition.Set("Pcm8CasualGaming", null, Definition.Workload("Pcm8CasualGaming", "prime_limit", "10")));

			List<BenchmarkRunEventArgs> events = Run(benchmark);

			// allow_fail lets the run reach EndBenchmark: Writing records 0 for each repeat,
			// MusicToGo records nothing, and CasualGaming records the 4 primes up to 10 twice.
			Assert.Equal(BenchmarkRunEventArgs.Type.EndBenchmark, events.Last().m_Type);
			IResultBuilder results = BenchmarkUtilityFactory.CreateResultBuilder();
			results.SetBenchmarkXml(benchmark);
			Assert.Equal(new[] { "0", "0" }, results.QueryWorkloadPrimaryResultValueStrings("Pcm8Writing", "Pcm8Writing"));
			Assert.Empty(results.QueryWorkloadResultXmls("Pcm8MusicToGo", "Pcm8MusicToGo"));
			Assert.Equal(new[] { "4", "4" }, results.QueryWorkloadPrimaryResultValueStrings("Pcm8CasualGaming", "Pcm8CasualGaming"));
		}

		[Fact]
		public void DisabledSetsAndWorkloadsAreSkipped()
		{
			// The Writing set is disabled through the set's settings, the playback workload
			// through its own settings.
			XElement benchmark = Definition.Benchmark(Definition.Settings("prime_limit", "10"),
				Definition.Set("Pcm8Writing", Definition.Settings("enabled", "false"), Definition.Workload("Pcm8Writing")),
				Definition.Set("Pcm8VideoChat", null,
					Definition.Workload("Pcm8VideoChatVideoPlayback1", "enabled", "false"),
					Definition.Workload("Pcm8VideoChatVideoEncoding")));

			List<BenchmarkRunEventArgs> events = Run(benchmark);

			// Only the video chat set begins, m_TotalSets counts only the enabled set, and only
			// encoding gives a result.
			Assert.Equal(new[] { "Pcm8VideoChat" }, events.Where(args => args.m_Type == BenchmarkRunEventArgs.Type.BeginSet).Select(args => args.m_Set));
			Assert.Equal(1, events.First(args => args.m_Type == BenchmarkRunEventArgs.Type.BeginSet).m_TotalSets);
			Assert.Equal(new[] { "Pcm8VideoChatVideoEncoding" }, events.Where(args => args.m_Type == BenchmarkRunEventArgs.Type.WorkloadResult).Select(args => args.m_Workload));
			// The first workload element is the disabled Writing one, and the run added no results
			// element to it.
			Assert.Null(benchmark.Descendants("workload").First().Element("results"));
		}

		[Fact]
		public void CancelDuringWorkEndsTheRunWithCancel()
		{
			// A prime limit of 10^12 keeps the work step running long enough to be cancelled.
			XElement benchmark = Definition.Benchmark(Definition.Settings(),
				Definition.Set("Pcm8Writing", null, Definition.Workload("Pcm8Writing", "prime_limit", "1000000000000")));

			// Monitoring gets every event from the handler; the sample count checks below expect
			// it to stop sampling once the run has ended.
			MonitoringData data = new MonitoringData();
			BenchmarkRunMonitoring monitoring = new BenchmarkRunMonitoring(data, new LinuxSystemInfo(), 10);
			List<BenchmarkRunEventArgs> events = Run(benchmark, (run, args) =>
			{
				monitoring.BenchmarkRunEvent(run, args);
				// Cancel comes from another thread 500 ms after work begins, while Run still
				// blocks the test thread; the handler sees the run still Running.
				if (args.m_Type == BenchmarkRunEventArgs.Type.BeginWorkloadWork)
				{
					Assert.True(run.Running);
					new Thread(() => { Thread.Sleep(500); run.Cancel(); }).Start();
				}
			});
			// No sample may be added in the 200 ms after Run has returned.
			int samples = data.SampleCount;
			Thread.Sleep(200);
			Assert.Equal(samples, data.SampleCount);
			monitoring.Clear();

			// A cancelled run ends with Cancel; the work step is closed with EndWorkloadWork, but
			// no result is reported.
			Assert.Equal(BenchmarkRunEventArgs.Type.Cancel, events.Last().m_Type);
			Assert.Contains("EndWorkloadWork", Types(events));
			Assert.DoesNotContain("WorkloadResult", Types(events));
		}

		[Fact]
		public void BatteryModeRunsOnASimulatedBatteryUntilTheTargetCharge()
		{
			// The simulated battery starts at 50 and the target is also 50, so only one workload
			// result is expected.
			XElement benchmark = Definition.Benchmark(Definition.Settings("run_mode", "battery_drain", "simulate_battery", "true",
					"initial_battery_charge", "50", "target_battery_charge", "50", "prime_limit", "10"),
				Definition.Set("Pcm8Writing", null, Definition.Workload("Pcm8Writing")));

			List<BenchmarkRunEventArgs> events = Run(benchmark);

			Assert.Equal(BenchmarkRunEventArgs.Type.EndBenchmark, events.Last().m_Type);
			Assert.Equal(1, events.Count(args => args.m_Type == BenchmarkRunEventArgs.Type.WorkloadResult));
			// Every event carries battery data: a charge of 49 to 50, discharging, and some
			// minutes remaining; Value throws if either nullable is empty.
			Assert.All(events, args =>
			{
				Assert.InRange(args.m_BatteryChargeRemaining.Value, 49, 50);
				Assert.True(args.m_BatteryDischarging.Value);
				Assert.NotNull(args.m_BatteryMinutesRemaining);
			});
		}

		[Fact]
		public void DepletedBatteryEndsTheRun()
		{
			// With the simulated charge at 0 no workload gives a result, and the run ends normally
			// with the message Battery depleted before the second set begins.
			XElement benchmark = Definition.Benchmark(Definition.Settings("run_mode", "battery_drain", "simulate_battery", "true",
					"initial_battery_charge", "0", "prime_limit", "10"),
				Definition.Set("Pcm8Writing", null, Definition.Workload("Pcm8Writing")),
				Definition.Set("Pcm8MusicToGo", null, Definition.Workload("Pcm8MusicToGo")));

			List<BenchmarkRunEventArgs> events = Run(benchmark);

			Assert.Equal(BenchmarkRunEventArgs.Type.EndBenchmark, events.Last().m_Type);
			Assert.Equal("Battery depleted", events.Last().m_Message);
			Assert.DoesNotContain("WorkloadResult", Types(events));
			Assert.DoesNotContain("Pcm8MusicToGo", events.Select(args => args.m_Set));
		}

		[Fact]
		public void BatteryModeWithoutAReadableBatteryEndsWithAnError()
		{
			// Without simulate_battery the battery mode reads the host's battery; the test expects
			// a host with none the run can read, so only BeginBenchmark and an Error follow.
			XElement benchmark = Definition.Benchmark(Definition.Settings("run_mode", "battery_drain"),
				Definition.Set("Pcm8Writing", null, Definition.Workload("Pcm8Writing")));

			List<BenchmarkRunEventArgs> events = Run(benchmark);

			Assert.Equal(new[] { "BeginBenchmark", "Error" }, Types(events));
			Assert.Equal("Battery status can not be read", events.Last().m_Message);
		}

		[Fact]
		public void WorkloadToolEmulatesTheBrokerUnderEmulate()
		{
			// The file holds a settings element as Definition builds it, with prime_limit 100 and
			// work_extra on.
			string settings = Path.GetTempFileName();
			File.WriteAllText(settings, Definition.Settings("prime_limit", "100", "work_extra", "true").ToString());

			Process process = new Process();
			process.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.exe");
			// With --emulate and the settings file, Example.exe needs no input; the test reads its
			// whole output.
			process.StartInfo.Arguments = "--emulate=" + settings;
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.RedirectStandardOutput = true;
			process.StartInfo.RedirectStandardInput = true;
			process.Start();
			string output = process.StandardOutput.ReadToEnd();
			Assert.True(process.WaitForExit(30000));

			// The first nine lines are the numbered step messages, 304 coming from work_extra
			// inside Work; all lines after them are joined into the result XML, whose
			// primary_result 25 is the count of primes up to 100.
			string[] lines = output.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			Assert.Equal(new[] { "100 Begin SingleInit", "101 SingleInit OK", "200 Begin Init", "201 Init OK", "300 Begin Work", "304 Work extra", "301 Work OK", "400 Begin Deinit", "401 Deinit ok" },
				lines.Take(9));
			XElement results = XElement.Parse(string.Join("", lines.Skip(9)));
			Assert.Equal("25", (string)results.Element("primary_result"));
		}
	}
}

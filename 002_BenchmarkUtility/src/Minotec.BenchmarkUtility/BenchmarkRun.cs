/*
 * Drives a benchmark document through its enabled sets, raising an event at each step and writing
 * each repeat's results into the workload elements. Run merges the benchmark settings, may set up
 * battery reading, and calls RunSet for each enabled set. RunSet builds a WorkloadRun for each
 * enabled workload, and for each repeat calls RunStage for the init stages, then RunWork, then
 * RunStage for Deinit, then StoreResults. Each stage ends in HandleErrors, and a false return
 * passes up to Run, which stops. Cancel sets m_Cancel and reaches the workloads in m_Workloads
 * under its lock, and Raise copies the set and repeat position fields into every event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace Minotec.BenchmarkUtility
{
	/// <summary>
	/// Runs a benchmark definition on the calling thread: its sets one after another, the workloads of a set
	/// together, each workload in its own process. The results are added to the definition.
	/// </summary>
	internal class BenchmarkRun : IBenchmarkRun
	{
		/// <summary>
		/// Picks the begin and end event types and the success code that RunStage expects.
		/// </summary>
		private enum Stage
		{
			SingleInit,
			Init,
			Deinit
		}

		/// <summary>
		/// A workload of the set under way.
		/// </summary>
		private class WorkloadRun
		{
			public XElement m_Xml;
			public string m_Name;
			/// <summary>
			/// Settings merged from benchmark, then set, then workload, each level replacing
			/// same-named settings of the one above.
			/// </summary>
			public SettingsParser m_Settings;
			public IWorkload m_Workload;
			/// <summary>
			/// Set by HandleErrors when a workload with AllowFail errors; later stages and repeats
			/// skip it, and StoreResults writes only its DefaultFailResult for it.
			/// </summary>
			public bool m_Failed;
		}

		private XElement m_Benchmark;
		private ISystemInfo m_SystemInfo;
		/// <summary>
		/// Volatile because Running and Cancel are used from other threads while Run blocks the
		/// calling thread.
		/// </summary>
		private volatile bool m_Running;
		private volatile bool m_Cancel;
		private IBatteryStatus m_Battery;
		/// <summary>
		/// Holds the workloads of the set under way so that Cancel can reach them; RunSet fills it
		/// and clears it, always under its lock.
		/// </summary>
		private List<IWorkload> m_Workloads = new List<IWorkload>();

		// Where the run is, for the events.
		private string m_SetName;
		/// <summary>
		/// Position fields read by Raise; they count only enabled sets.
		/// </summary>
		private int m_SetIndex;
		private int m_TotalSets;
		private int m_RepeatIndex;
		private int m_TotalRepeats;

		public event BenchmarkRunEventHandler OnBenchmarkRunEvent;

		internal BenchmarkRun()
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

		public ISystemInfo SystemInfo
		{
			get { return m_SystemInfo; }
			set { m_SystemInfo = value; }
		}

		public bool Running
		{
			get { return m_Running; }
		}

		/// <summary>
		/// Cancels the workloads under way. The run ends with a Cancel event.
		/// </summary>
		public void Cancel()
		{
			// The flag is set before the workloads are cancelled, so the polling loops and
			// HandleErrors see it even when no set is under way.
			m_Cancel = true;
			lock (m_Workloads)
			{
				foreach (IWorkload workload in m_Workloads)
				{
					workload.Cancel();
				}
			}
		}

		/// <summary>
		/// Runs the benchmark definition.
		/// </summary>
		public void Run()
		{
			// Resets the run state so that Run can be called again on the same object.
			m_Running = true;
			m_Cancel = false;
			m_Battery = null;
			m_SetName = "";
			m_SetIndex = m_TotalSets = m_RepeatIndex = m_TotalRepeats = 0;
			try
			{
				// Merging onto null gives a new settings element, or an empty one when there is
				// none; LINQ to XML clones parented elements on Add, so the document itself is
				// left as it was.
				XElement benchmarkSettings = MergeSettings(null, m_Benchmark.Element("settings"));
				SettingsParser settings = new SettingsParser();
				settings.Settings = benchmarkSettings;

				bool batteryMode = settings.GetValue(SettingName.RunMode, BenchmarkRunModeName.Benchmark) == BenchmarkRunModeName.BatteryDrain;
				if (batteryMode)
				{
					try
					{
						// A simulated battery starts at InitialBatteryCharge, default 100.
						m_Battery = settings.GetBoolValue(SettingName.SimulateBattery, false)
							? (IBatteryStatus)new SimulatedBatteryStatus((int)settings.GetLongValue(SettingName.InitialBatteryCharge, 100), 1)
							: new BatteryStatus();
					}
					catch (NotImplementedException)
					{
						// This platform can not read a battery.
					}
				}

				Raise(BenchmarkRunEventArgs.Type.BeginBenchmark, null, null);

				// Runs only with an ISystemInfo and EnableSystemInfoCollect set; the wait polls
				// every 10 ms and does not check m_Cancel.
				if (m_SystemInfo != null && settings.GetBoolValue(SettingName.EnableSystemInfoCollect, false))
				{
					Raise(BenchmarkRunEventArgs.Type.BeginSystemInfoCollect, null, null);
					m_SystemInfo.Collect();
					while (m_SystemInfo.Collecting)
					{
						Thread.Sleep(10);
					}
					Raise(BenchmarkRunEventArgs.Type.EndSystemInfoCollect, null, null);
				}

				// A set is left out when its merged settings turn Enabled off; Enabled defaults to
				// true.
				List<XElement> sets = m_Benchmark.Elements("set").Where(set => IsEnabled(MergeSettings(benchmarkSettings, set.Element("settings")))).ToList();

				// WaitForBattery has already raised Error or Cancel, so the run ends without
				// EndBenchmark.
				if (batteryMode && !WaitForBattery())
				{
					return;
				}

				long targetCharge = settings.GetLongValue(SettingName.TargetBatteryCharge, 0);
				// Outside battery mode the sets run once. In battery mode they run again while the
				// battery reads and its charge is above TargetBatteryCharge (default 0); with a
				// target of 20, a charge of 35 starts another pass and 20 stops.
				do
				{
					for (int i = 0; i < sets.Count; i++)
					{
						if (!RunSet(sets[i], i, sets.Count, benchmarkSettings))
						{
							// RunSet has already raised the event that ended the run.
							return;
						}
					}
				}
				while (batteryMode && m_Battery.Update() && m_Battery.EstimatedIntChargeRemaining > targetCharge);

				// The set name is cleared so that EndBenchmark carries none.
				m_SetName = "";
				Raise(BenchmarkRunEventArgs.Type.EndBenchmark, null, null);
			}
			finally
			{
				m_Running = false;
			}
		}

		// Waits until the battery discharges. Returns false when the run ended.
		private bool WaitForBattery()
		{
			// A null battery means the platform could not read one.
			if (m_Battery == null || !m_Battery.Update())
			{
				Raise(BenchmarkRunEventArgs.Type.Error, null, "Battery status can not be read");
				return false;
			}

			if (!m_Battery.Discharging)
			{
				Raise(BenchmarkRunEventArgs.Type.BeginBatteryWait, null, null);
				// Polls the battery once a second until it discharges or the run is cancelled.
				while (!m_Battery.Discharging && !m_Cancel)
				{
					Thread.Sleep(1000);
					m_Battery.Update();
				}
				if (m_Cancel)
				{
					Raise(BenchmarkRunEventArgs.Type.Cancel, null, null);
					return false;
				}
				Raise(BenchmarkRunEventArgs.Type.EndBatteryWait, null, null);
			}
			return true;
		}

		// Runs one set. Returns false when the run ended.
		private bool RunSet(XElement set, int setIndex, int totalSets, XElement benchmarkSettings)
		{
			XElement setSettings = MergeSettings(benchmarkSettings, set.Element("settings"));
			SettingsParser setParser = new SettingsParser();
			setParser.Settings = setSettings;

			m_SetName = (string)set.Element("name");
			m_SetIndex = setIndex;
			m_TotalSets = totalSets;
			m_RepeatIndex = 0;
			// RepeatCount defaults to 1; with 0 or less the set raises BeginSet and EndSet and
			// stores no result.
			m_TotalRepeats = (int)setParser.GetLongValue(SettingName.RepeatCount, 1);

			List<WorkloadRun> runs = new List<WorkloadRun>();
			foreach (XElement workload in set.Elements("workload"))
			{
				WorkloadRun run = new WorkloadRun();
				run.m_Xml = workload;
				run.m_Name = (string)workload.Element("name");
				run.m_Settings = new SettingsParser();
				run.m_Settings.Settings = MergeSettings(setSettings, workload.Element("settings"));
				// Only enabled workloads get a workload object; the disabled ones get no events
				// and no results.
				if (IsEnabled(run.m_Settings.Settings))
				{
					run.m_Workload = BenchmarkUtilityFactory.CreateWorkload();
					runs.Add(run);
				}
			}

			Raise(BenchmarkRunEventArgs.Type.BeginSet, null, null);

			lock (m_Workloads)
			{
				// Registered after BeginSet, so Cancel can reach them from here until the cleanup.
				m_Workloads.AddRange(runs.Select(run => run.m_Workload));
			}

			bool goOn = true;
			try
			{
				for (int repeat = 0; goOn && repeat < m_TotalRepeats; repeat++)
				{
					m_RepeatIndex = repeat;

					Raise(BenchmarkRunEventArgs.Type.BeginSetInit, null, null);
					// The && short-circuits, so SingleInit runs only on the first repeat and Init
					// on every repeat: with RepeatCount 3 that is SingleInit and Init, then Init,
					// then Init.
					goOn = (repeat > 0 || RunStage(runs, Stage.SingleInit)) && RunStage(runs, Stage.Init);
					if (goOn)
					{
						Raise(BenchmarkRunEventArgs.Type.EndSetInit, null, null);
						Raise(BenchmarkRunEventArgs.Type.BeginSetWork, null, null);
						goOn = RunWork(runs);
					}
					if (goOn)
					{
						Raise(BenchmarkRunEventArgs.Type.EndSetWork, null, null);
						Raise(BenchmarkRunEventArgs.Type.BeginSetDeinit, null, null);
						goOn = RunStage(runs, Stage.Deinit);
					}
					if (goOn)
					{
						Raise(BenchmarkRunEventArgs.Type.EndSetDeinit, null, null);
						// Results are stored only for a repeat whose init, work and deinit all
						// went on.
						StoreResults(runs);
					}
				}
			}
			finally
			{
				// Every created workload is cleaned up, failed ones too, even when the set ended
				// early or threw; the list is then cleared so that Cancel no longer reaches them.
				lock (m_Workloads)
				{
					foreach (WorkloadRun run in runs)
					{
						run.m_Workload.CleanUp();
					}
					m_Workloads.Clear();
				}
			}

			if (goOn)
			{
				Raise(BenchmarkRunEventArgs.Type.EndSet, null, null);
			}
			return goOn;
		}

		// Runs SingleInit, Init or Deinit on the workloads together. Returns false when the run ended.
		private bool RunStage(List<WorkloadRun> runs, Stage stage)
		{
			BenchmarkRunEventArgs.Type beginType = BenchmarkRunEventArgs.Type.BeginWorkloadDeinit;
			BenchmarkRunEventArgs.Type endType = BenchmarkRunEventArgs.Type.EndWorkloadDeinit;
			WorkloadResponseCode okCode = WorkloadResponseCode.DeinitOK;
			if (stage == Stage.SingleInit)
			{
				beginType = BenchmarkRunEventArgs.Type.BeginWorkloadSingleInit;
				endType = BenchmarkRunEventArgs.Type.EndWorkloadSingleInit;
				okCode = WorkloadResponseCode.SingleInitOK;
			}
			else if (stage == Stage.Init)
			{
				beginType = BenchmarkRunEventArgs.Type.BeginWorkloadInit;
				endType = BenchmarkRunEventArgs.Type.EndWorkloadInit;
				okCode = WorkloadResponseCode.InitOK;
			}

			// Workloads that failed in an earlier stage or repeat are skipped.
			List<WorkloadRun> active = runs.Where(run => !run.m_Failed).ToList();
			Dictionary<WorkloadRun, string> errors = new Dictionary<WorkloadRun, string>();
			// Every workload is started before any is waited on, so the stage runs on all of them
			// together.
			foreach (WorkloadRun run in active)
			{
				Raise(beginType, run.m_Name, null);
				try
				{
					if (stage != Stage.Deinit)
					{
						// Setting the settings also clears the results of the last repeat.
						run.m_Workload.Settings = run.m_Settings.ToString();
					}

					if (stage == Stage.SingleInit)
					{
						run.m_Workload.SingleInit();
					}
					else if (stage == Stage.Init)
					{
						run.m_Workload.Init();
					}
					else
					{
						run.m_Workload.Deinit();
					}
				}
				catch (Exception e)
				{
					// The message starts with the stage name, such as "Init failed: ".
					errors[run] = stage + " failed: " + e.Message;
				}
			}

			foreach (WorkloadRun run in active)
			{
				if (!errors.ContainsKey(run))
				{
					// Waits in steps of 100 ms until the workload is idle.
					while (!run.m_Workload.WaitForIdle(100))
					{
					}

					string message;
					// Any code but the stage's success code counts as a failure, with the
					// workload's own message.
					if (run.m_Workload.GetLastError(out message) != okCode)
					{
						errors[run] = message;
					}
				}
				// The end event is raised for every started workload, failed or not.
				Raise(endType, run.m_Name, null);
			}

			return HandleErrors(errors);
		}

		// Runs the work of the workloads together. A workload that works extra is finished once
		// every workload still working works extra. Returns false when the run ended.
		private bool RunWork(List<WorkloadRun> runs)
		{
			List<WorkloadRun> working = runs.Where(run => !run.m_Failed).ToList();
			Dictionary<WorkloadRun, string> errors = new Dictionary<WorkloadRun, string>();
			HashSet<WorkloadRun> extra = new HashSet<WorkloadRun>();
			HashSet<WorkloadRun> finished = new HashSet<WorkloadRun>();
			bool batteryDepleted = false;

			// Loops over a copy because the catch removes entries from working.
			foreach (WorkloadRun run in working.ToList())
			{
				Raise(BenchmarkRunEventArgs.Type.BeginWorkloadWork, run.m_Name, null);
				try
				{
					run.m_Workload.Work();
				}
				catch (Exception e)
				{
					errors[run] = "Work failed: " + e.Message;
					working.Remove(run);
					// A workload whose Work throws gets its end event at once and is not polled.
					Raise(BenchmarkRunEventArgs.Type.EndWorkloadWork, run.m_Name, null);
				}
			}

			while (working.Count > 0)
			{
				foreach (WorkloadRun run in working.ToList())
				{
					// A wait of 0 only checks whether the workload is idle.
					if (run.m_Workload.WaitForIdle(0))
					{
						working.Remove(run);

						string message;
						WorkloadResponseCode code = run.m_Workload.GetLastError(out message);
						// A depleted battery is not an error; the run ends below once every
						// workload is idle.
						if (code == WorkloadResponseCode.WorkBatteryDepleted)
						{
							batteryDepleted = true;
						}
						else if (code != WorkloadResponseCode.WorkOK)
						{
							errors[run] = message;
						}
						Raise(BenchmarkRunEventArgs.Type.EndWorkloadWork, run.m_Name, null);
					}
					else if (run.m_Workload.State == WorkloadState.WorkExtra && extra.Add(run))
					{
						Raise(BenchmarkRunEventArgs.Type.BeginWorkloadWorkExtra, run.m_Name, null);
					}
				}

				// With workloads A and B, A working extra keeps working while B still works; once
				// B works extra too, or ends, every workload left is finished. The finished set
				// makes sure each gets Finish only once.
				if (working.Count > 0 && working.All(run => extra.Contains(run)))
				{
					foreach (WorkloadRun run in working.Where(run => finished.Add(run)))
					{
						run.m_Workload.Finish();
					}
				}
				Thread.Sleep(10);
			}

			// Battery depletion ends the whole run with EndBenchmark; the errors of other
			// workloads are then not checked, and under a cancel HandleErrors raises Cancel
			// instead.
			if (batteryDepleted && !m_Cancel)
			{
				m_SetName = "";
				Raise(BenchmarkRunEventArgs.Type.EndBenchmark, null, "Battery depleted");
				return false;
			}
			return HandleErrors(errors);
		}

		// Ends the run on a cancel, or on a failed workload that may not fail.
		// Returns false when the run ended.
		private bool HandleErrors(Dictionary<WorkloadRun, string> errors)
		{
			// A cancel wins over any error.
			if (m_Cancel)
			{
				Raise(BenchmarkRunEventArgs.Type.Cancel, null, null);
				return false;
			}

			foreach (KeyValuePair<WorkloadRun, string> error in errors)
			{
				// An error on a workload without AllowFail ends the run; errors on workloads with
				// AllowFail only mark them failed.
				if (!error.Key.m_Settings.GetBoolValue(SettingName.AllowFail, false))
				{
					Raise(BenchmarkRunEventArgs.Type.Error, error.Key.m_Name, error.Value);
					return false;
				}
				error.Key.m_Failed = true;
			}
			return true;
		}

		// Stores the results of this repeat in each workload's results.
		private void StoreResults(List<WorkloadRun> runs)
		{
			foreach (WorkloadRun run in runs)
			{
				XElement results = run.m_Xml.Element("results");
				if (results == null)
				{
					results = new XElement("results");
					run.m_Xml.Add(results);
				}

				// The index is the count of results already stored, so results left from an
				// earlier Run go on counting: with two results there, the next gets 2.
				XElement result = new XElement("result", new XElement("repeat_index", results.Elements("result").Count()));
				if (!run.m_Failed)
				{
					string xml = run.m_Workload.Results;
					if (!String.IsNullOrEmpty(xml))
					{
						// The children of the Results root are copied into the result, and the
						// root itself is dropped.
						result.Add(XElement.Parse(xml).Elements());
					}
				}
				else
				{
					string failResult = run.m_Settings.GetValue(SettingName.DefaultFailResult, null);
					if (failResult == null)
					{
						// Without DefaultFailResult a failed workload gets no result and no
						// WorkloadResult event.
						continue;
					}
					result.Add(new XElement("primary_result", failResult));
				}

				results.Add(result);
				// The event message is the result XML on one line.
				Raise(BenchmarkRunEventArgs.Type.WorkloadResult, run.m_Name, result.ToString(SaveOptions.DisableFormatting));
			}
		}

		private void Raise(BenchmarkRunEventArgs.Type type, string workload, string message)
		{
			BenchmarkRunEventArgs args = new BenchmarkRunEventArgs();
			args.Clear();
			args.m_Type = type;
			args.m_Set = m_SetName;
			// Null workload names and messages become empty strings in the event.
			args.m_Workload = workload ?? "";
			args.m_SetIndex = m_SetIndex;
			args.m_TotalSets = m_TotalSets;
			args.m_RepeatIndex = m_RepeatIndex;
			args.m_TotalRepeats = m_TotalRepeats;
			args.m_Message = message ?? "";

			if (m_Battery != null)
			{
				// The battery is read again for every event, and the result of Update is not
				// checked.
				m_Battery.Update();
				args.m_BatteryChargeRemaining = m_Battery.EstimatedIntChargeRemaining;
				args.m_BatteryMinutesRemaining = m_Battery.EstimatedMinutesRemaining;
				args.m_BatteryDischarging = m_Battery.Discharging;
			}

			BenchmarkRunEventHandler handler = OnBenchmarkRunEvent;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		private static bool IsEnabled(XElement settings)
		{
			SettingsParser parser = new SettingsParser();
			parser.Settings = settings;
			return parser.GetBoolValue(SettingName.Enabled, true);
		}

		/// <summary>
		/// Returns the settings with the overriding settings in place of those of the same name.
		/// </summary>
		private static XElement MergeSettings(XElement settings, XElement overrides)
		{
			// Copies the base settings, drops those whose name appears in the overrides, then
			// appends the overrides: base A=1,B=2 with overrides B=3,C=4 gives A=1,B=3,C=4.
			// Neither input is changed.
			XElement merged = new XElement("settings", settings == null ? null : settings.Elements("setting"));
			if (overrides != null)
			{
				List<string> names = overrides.Elements("setting").Select(setting => (string)setting.Element("name")).ToList();
				merged.Elements("setting").Where(setting => names.Contains((string)setting.Element("name"))).Remove();
				merged.Add(overrides.Elements("setting"));
			}
			return merged;
		}
	}
}

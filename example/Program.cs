using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using Minotec.BenchmarkUtility;

namespace Example
{
	/// <summary>
	/// Given a benchmark definition file, runs it and prints each event and then the result.
	/// Without one, it is a workload process that counts primes (with --emulate=settings.xml,
	/// under the workload broker simulator).
	/// </summary>
	public class Program
	{
		public static void Main(string[] args)
		{
			if (args.Length == 1 && !args[0].StartsWith("--"))
			{
				RunBenchmark(args[0]);
			}
			else
			{
				WorkloadTool.RunWorkloadContent(new PrimeCountContent());
			}
		}

		private static void RunBenchmark(string definitionFile)
		{
			XElement benchmark = XElement.Load(definitionFile);

			// The workload binaries lie beside this program.
			XElement settings = benchmark.Element("settings");
			settings.AddFirst(new XElement("setting",
				new XElement("name", SettingName.BaseBinaryPath),
				new XElement("value", AppDomain.CurrentDomain.BaseDirectory)));

			IBenchmarkRun run = BenchmarkUtilityFactory.CreateBenchmarkRun();
			run.SetBenchmarkXml(benchmark);
			run.OnBenchmarkRunEvent += delegate(object sender, BenchmarkRunEventArgs e)
			{
				Console.WriteLine("{0} {1} {2} {3}", e.m_Type, e.m_Set, e.m_Workload, e.m_Message);
			};
			run.Run();

			Console.WriteLine(run.GetBenchmarkXml());
		}
	}

	/// <summary>
	/// Counts the primes up to the prime_limit setting. With work_extra, it then works extra,
	/// counting on, until it is finished. In battery_drain mode, it stops when the battery is depleted.
	/// </summary>
	public class PrimeCountContent : IWorkloadContent
	{
		private long m_Limit;
		private bool m_WorkExtra;
		private IBatteryStatus m_Battery;
		private volatile bool m_Cancel;
		private volatile bool m_Finish;
		private IWorkloadResultBuilder m_Results = BenchmarkUtilityFactory.CreateWorkloadResultBuilder();

		public event EventHandler EnterWorkExtra;

		public void Settings(ISettingsParser settings)
		{
			m_Limit = settings.GetLongValue("prime_limit", 100000);
			m_WorkExtra = settings.GetBoolValue("work_extra", false);
			if (settings.GetValue(SettingName.RunMode, "") == BenchmarkRunModeName.BatteryDrain)
			{
				m_Battery = settings.GetBoolValue(SettingName.SimulateBattery, false)
					? (IBatteryStatus)new SimulatedBatteryStatus((int)settings.GetLongValue(SettingName.InitialBatteryCharge, 100), 1)
					: new BatteryStatus();
			}
		}

		public WorkloadContentResult SingleInit()
		{
			return WorkloadContentResult.OK;
		}

		public WorkloadContentResult Init()
		{
			m_Cancel = false;
			m_Finish = false;
			m_Results.Clear();
			return WorkloadContentResult.OK;
		}

		public WorkloadContentResult Work()
		{
			Stopwatch time = Stopwatch.StartNew();
			long primes = 0;
			long number = 2;
			for (; number <= m_Limit; number++)
			{
				if (m_Cancel)
				{
					return WorkloadContentResult.Cancel;
				}
				if (m_Battery != null && m_Battery.Update() && m_Battery.EstimatedIntChargeRemaining <= 0)
				{
					return WorkloadContentResult.BatteryDepleted;
				}
				primes += IsPrime(number) ? 1 : 0;
			}

			m_Results.AddPrimaryResult("primes", primes);
			m_Results.AddSecondaryResultValue("time", "ms", time.ElapsedMilliseconds);

			if (m_WorkExtra)
			{
				EnterWorkExtra(this, EventArgs.Empty);
				for (; !m_Finish && !m_Cancel; number++)
				{
					IsPrime(number);
				}
				m_Results.AddSecondaryResultValue("extra", "numbers", number - m_Limit - 1);
			}
			return m_Cancel ? WorkloadContentResult.Cancel : WorkloadContentResult.OK;
		}

		private static bool IsPrime(long number)
		{
			for (long divisor = 2; divisor * divisor <= number; divisor++)
			{
				if (number % divisor == 0)
				{
					return false;
				}
			}
			return true;
		}

		public void Finish()
		{
			m_Finish = true;
		}

		public bool Deinit()
		{
			return true;
		}

		public void Cancel()
		{
			m_Cancel = true;
		}

		public string Results()
		{
			return m_Results.GetXMLString();
		}

		public void Cleanup()
		{
		}
	}
}

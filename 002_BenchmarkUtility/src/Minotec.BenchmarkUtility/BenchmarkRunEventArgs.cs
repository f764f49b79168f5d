using System;

namespace Minotec.BenchmarkUtility
{

	/// <summary>
	/// Mutable progress payload with public fields. Clear resets it so the same object can be
	/// reused.
	/// </summary>
	public class BenchmarkRunEventArgs : EventArgs
	{

		/// <summary>
		/// Do not reorder members and add new to the bottom of enum.
		/// </summary>
		public enum Type
		{
			/// <summary>
			/// System info collection has started
			/// </summary>
			BeginSystemInfoCollect,

			/// <summary>
			/// System info collection has concluded
			/// </summary>
			EndSystemInfoCollect,

			/// <summary>
			/// Waiting for the battery to charge
			/// </summary>
			BeginBatteryWait,

			/// <summary>
			/// Battery is charged
			/// </summary>
			EndBatteryWait,

			/// <summary>
			/// Benchmark run has started
			/// </summary>
			BeginBenchmark,

			/// <summary>
			/// Benchmark run has ended
			/// </summary>
			EndBenchmark,

			/// <summary>
			/// Benchmark set has started
			/// </summary>
			BeginSet,

			/// <summary>
			/// Benchmark set has ended
			/// </summary>
			EndSet,

			/// <summary>
			/// Set initialization has started
			/// </summary>
			BeginSetInit,

			/// <summary>
			/// Set initialization has ended
			/// </summary>
			EndSetInit,

			/// <summary>
			/// Benchmark work has started
			/// </summary>
			BeginSetWork,

			/// <summary>
			/// Benchmark work has ended
			/// </summary>
			EndSetWork,

			/// <summary>
			/// Set deinitialization has started
			/// </summary>
			BeginSetDeinit,

			/// <summary>
			/// Set deinitialization has ended
			/// </summary>
			EndSetDeinit,

			/// <summary>
			/// Benchmark run has been stopped
			/// </summary>
			Cancel,

			/// <summary>
			/// Something bad happened
			/// </summary>
			Error,

			/// <summary>
			/// Values follow declaration order: Error is 15 and this is 16. Inserting a member
			/// above here shifts every later value.
			/// </summary>
			BeginWorkloadSingleInit,

			EndWorkloadSingleInit,

			BeginWorkloadInit,

			EndWorkloadInit,

			BeginWorkloadWork,

			BeginWorkloadWorkExtra,

			EndWorkloadWork,

			BeginWorkloadDeinit,

			EndWorkloadDeinit,

			WorkloadResult,

			WorkloadLog,

			BenchmarkRunLog,

			BenchmarkRunVerboseLog,

			WorkloadVerboseLog,

			Unknown
		}

		public Type m_Type;
		public String m_Set;
		public String m_Workload;

		public int m_SetIndex;
		public int m_TotalSets;
		public int m_RepeatIndex;
		public int m_TotalRepeats;
		/// <summary>
		/// Null means no battery value was reported, which is different from 0.
		/// </summary>
		public int? m_BatteryChargeRemaining;
		public int? m_BatteryMinutesRemaining;
		public Boolean? m_BatteryDischarging;
		public String m_Message;


		/// <summary>
		/// m_Type is left unchanged. Strings are reset to empty, not null.
		/// </summary>
		public void Clear()
		{
			m_Set = String.Empty;
			m_Workload = String.Empty;
			m_SetIndex = 0;
			m_TotalSets = 0;
			m_RepeatIndex = 0;
			m_TotalRepeats = 0;
			m_BatteryChargeRemaining = null;
			m_BatteryMinutesRemaining = null;
			m_BatteryDischarging = null;
			m_Message = String.Empty;
		}
	}
}

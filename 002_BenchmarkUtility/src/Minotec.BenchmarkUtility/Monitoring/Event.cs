/*
 * An immutable record of one benchmark-run event: its event type, workload set, workload, set
 * index and repeat index. It can be built from fields, from BenchmarkRunEventArgs, or by parsing
 * the colon-separated text that ToString produces, so events can be stored as strings and
 * restored.
 */
using System;
using System.Xml.Serialization;
using Minotec.BenchmarkUtility.Utilities.ErrorHandling;

namespace Minotec.BenchmarkUtility.Monitoring
{
	/**
	 * Immutable struct, values are read-only.
	 **/

	public struct Event
	{
		 
		public readonly BenchmarkRunEventArgs.Type Type;
		public readonly WorkloadType Workload;
		public readonly WorkloadSetType WorkloadSet;
		public readonly int SetIndex;
		public readonly int RepeatIndex;

		public Event(BenchmarkRunEventArgs.Type Type, WorkloadSetType WorkloadSet, WorkloadType Workload, int SetIndex, int RepeatIndex)
		{
			 
			this.Type = Type;
			this.WorkloadSet = WorkloadSet;
			this.Workload = Workload;
			this.SetIndex = SetIndex;
			this.RepeatIndex = RepeatIndex;
		}

		/// <summary>
		/// Builds a new all-Unknown event with zero indices on every access.
		/// </summary>
		static public Event EmptyEvent
		{
			get
			{
				return new Event(BenchmarkRunEventArgs.Type.Unknown, WorkloadSetTypeEnum.Unknown, WorkloadType.Unknown, 0, 0);
			}
		}


		/// <summary>
		/// Expects exactly five ':'-separated fields, so a set or workload name containing ':'
		/// would give more parts and raise ArgumentException. Enum.Parse throws for an event type
		/// name that is not a defined member.
		/// </summary>
		public Event(string toString)
		{
			string[] parts = toString.Split(separatorInCharArray);
			if (parts == null || parts.Length != 5)
			{
				throw new ArgumentException("String can not be parsed as monitoring event " + toString);
			}

			Type = (BenchmarkRunEventArgs.Type)System.Enum.Parse(typeof(BenchmarkRunEventArgs.Type), parts[0]);
			WorkloadSet =  WorkloadSetTypeUtil.GetByName(parts[1]);
			Workload =  WorkloadTypeUtil.GetByName(parts[2]);
			// An empty index field reads as 0 rather than failing.
			SetIndex = parts[3].Length > 0 ? int.Parse(parts[3], System.Globalization.CultureInfo.InvariantCulture) : 0;
			RepeatIndex = parts[4].Length > 0 ? int.Parse(parts[4], System.Globalization.CultureInfo.InvariantCulture) : 0;

		}

		public Event(BenchmarkRunEventArgs bmRunEventArgs)
		{
			// The event args carry workload and set as names, which are resolved to their types
			// here.
			this.Workload = WorkloadTypeUtil.GetByName(bmRunEventArgs.m_Workload);
			this.WorkloadSet = WorkloadSetTypeUtil.GetByName(bmRunEventArgs.m_Set);
			this.RepeatIndex = bmRunEventArgs.m_RepeatIndex;
			this.SetIndex = bmRunEventArgs.m_SetIndex;
			this.Type = bmRunEventArgs.m_Type;
		}

		/// <summary>
		/// Enum.GetName returns null for a value that is not a defined member.
		/// </summary>
		public string EventTypeString { get {return Enum.GetName(typeof(BenchmarkRunEventArgs.Type), Type); } }

		public override string ToString()
		{
			// Invariant culture keeps the numbers free of locale-specific formatting, so the
			// string constructor can read them back. For example, set index 2 and repeat index 0
			// end the string with ":2:0".
			return EventTypeString + SEPARATOR + WorkloadSet.Name + SEPARATOR + Workload.Name + SEPARATOR + SetIndex.ToString(System.Globalization.CultureInfo.InvariantCulture) + SEPARATOR + RepeatIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		private const string SEPARATOR = ":";
		/// <summary>
		/// Split needs a char array; deriving it from SEPARATOR makes formatting and parsing use
		/// the same character.
		/// </summary>
		private static readonly char[] separatorInCharArray = SEPARATOR.ToCharArray();
	}


}

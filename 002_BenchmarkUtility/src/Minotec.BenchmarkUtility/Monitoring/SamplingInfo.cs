/*
 * Describes how a series was sampled: interval-based, sleep-based, event-based or unknown, with a
 * millisecond value only for the first two. ToString and the string constructor convert to and
 * from a compact form, a type letter followed by the interval, which series key names carry after
 * ':'. As a struct of two readonly fields, two values compare equal when both type and interval
 * match.
 */
using System;

namespace Minotec.BenchmarkUtility.Monitoring
{
	public struct SamplingInfo
	{
		public readonly SamplingInfoTypeEnum Type;
		public readonly int IntervalMs;

		/// <summary>
		/// Only INTERVAL and SLEEP carry an interval, so other types are rejected here and must use
		/// the type-only constructor.
		/// </summary>
		public SamplingInfo(SamplingInfoTypeEnum type, int intervalMs)
		{

			if (type != SamplingInfoTypeEnum.INTERVAL && type != SamplingInfoTypeEnum.SLEEP)
				throw new ArgumentException("Wrong constructor for type " + type);
			this.IntervalMs = intervalMs;
			this.Type = type;
		}

		public SamplingInfo(int intervalMs)
		{
			this.IntervalMs = intervalMs;
			this.Type = SamplingInfoTypeEnum.INTERVAL;
		}

		/// <summary>
		/// The counterpart of the first constructor: it accepts only types without an interval, and
		/// IntervalMs is fixed at 0.
		/// </summary>
		public SamplingInfo(SamplingInfoTypeEnum type)
		{
			if (type == SamplingInfoTypeEnum.INTERVAL || type == SamplingInfoTypeEnum.SLEEP)
				throw new ArgumentException("Wrong constructor for using SamplingInfoTypeEnum.INTERVAL or SLEEP");
			this.IntervalMs = 0;
			this.Type = type;
		}

		/// <summary>
		/// Null or empty text gives UNKNOWN rather than an error, matching ToString's empty result
		/// for UNKNOWN.
		/// </summary>
		public SamplingInfo(string parse)
		{
			if (parse == null || parse.Length == 0)
			{
				Type = SamplingInfoTypeEnum.UNKNOWN;
				IntervalMs = 0;
				return;
			}

			// Only the first character chooses the type: "I250" gives INTERVAL 250 ms, "E" gives
			// EVENT, and "S" with a number gives SLEEP. int.Parse throws if the rest is not a
			// number, and any other letter throws InvalidOperationException.
			switch (parse[0])
			{
				case 'I':
					Type = SamplingInfoTypeEnum.INTERVAL;
					IntervalMs = int.Parse(parse.Substring(1), System.Globalization.CultureInfo.InvariantCulture);
					return;
				case 'E':
					Type = SamplingInfoTypeEnum.EVENT;
					IntervalMs = 0;
					return;
				case 'S':
					Type = SamplingInfoTypeEnum.SLEEP;
					IntervalMs = int.Parse(parse.Substring(1), System.Globalization.CultureInfo.InvariantCulture);
					return;
				default:
					throw new InvalidOperationException("Unknown SamplingInfoType " + parse);
			}
		}


		public override string ToString()
		{
			switch (this.Type)
			{
				case SamplingInfoTypeEnum.SLEEP:
					return "S" + this.IntervalMs.ToString(System.Globalization.CultureInfo.InvariantCulture);
				case SamplingInfoTypeEnum.INTERVAL:
					return "I" + this.IntervalMs.ToString(System.Globalization.CultureInfo.InvariantCulture);
				case SamplingInfoTypeEnum.EVENT:
					return "E";
				case SamplingInfoTypeEnum.UNKNOWN:
					return "";
				default:
					throw new InvalidOperationException("Unknown SamplingInfoType " + this.Type);
			}
		}

	}
}

/*
 * Defines a fixed registry of score kinds, each with an internal name, a UI name and a short UI
 * name. Every static instance adds itself to AllObjects from the private constructor. GetAll
 * exposes that list, and the lookups scan it in declaration order, matching on Name or on UiName.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Minotec.BenchmarkUtility
{
	public class BenchmarkScore
	{
		#region static
		/// <summary>
		/// This must stay declared above the static score fields. Static initializers run in
		/// textual order, so if it came later it would still be null when the constructors call
		/// Add, and type initialization would fail.
		/// </summary>
		private static List<BenchmarkScore> AllObjects = new List<BenchmarkScore>();

		public static readonly BenchmarkScore Pcm8WorkScore = new BenchmarkScore ("Pcm8WorkScore", "Work score", "");
		public static readonly BenchmarkScore Pcm8HomeScore = new BenchmarkScore ("Pcm8HomeScore", "Home score", "Home");
		public static readonly BenchmarkScore Pcm8CreativeScore = new BenchmarkScore ("Pcm8CreativeScore", "Creative score", "Creative");
		public static readonly BenchmarkScore Pcm85WorkScore = new BenchmarkScore("Pcm85WorkScore", "Work score 2.0", "");
		public static readonly BenchmarkScore Pcm85HomeScore = new BenchmarkScore("Pcm85HomeScore", "Home score 2.0", "Home");
		public static readonly BenchmarkScore Pcm85CreativeScore = new BenchmarkScore("Pcm85CreativeScore", "Creative score 2.0", "Creative");
		public static readonly BenchmarkScore Pcm8StorageScore = new BenchmarkScore ("Pcm8StorageScore", "Storage score", "");
		public static readonly BenchmarkScore Pcm8StorageBandwidth = new BenchmarkScore ("Pcm8StorageBandwidth", "Storage bandwidth", "");
		public static readonly BenchmarkScore Pcm8AdobeCreativeSuiteScore = new BenchmarkScore ("Pcm8AdobeCreativeSuiteScore", "Adobe Creative Suite score", "");
		public static readonly BenchmarkScore Pcm8MicrosoftOfficeScore = new BenchmarkScore ("Pcm8MicrosoftOfficeScore", "Microsoft Office score", "");
		public static readonly BenchmarkScore Pcm8EstimatedBatteryLife = new BenchmarkScore ("Pcm8EstimatedBatteryLife", "Estimated battery life", "");
		public static readonly BenchmarkScore Pcm8BatteryChargeAtBegin = new BenchmarkScore ("Pcm8BatteryChargeAtBegin", "Battery charge at begin", "");
		public static readonly BenchmarkScore Pcm8BatteryChargeAtEnd = new BenchmarkScore ("Pcm8BatteryChargeAtEnd", "Battery charge at end", "");
		public static readonly BenchmarkScore Pcm8BatteryConsumption = new BenchmarkScore ("Pcm8BatteryConsumption", "Battery consumption", "");
		public static readonly BenchmarkScore Pcm8BenchmarkDuration = new BenchmarkScore ("Pcm8BenchmarkDuration", "Benchmark duration", "");

		#endregion

		public readonly string UiName;
		public readonly string UiShortName;
		public readonly string Name;


		/// <summary>
		/// Because the constructor is private, only the static fields above create scores. Most of
		/// them pass an empty short name.
		/// </summary>
		private BenchmarkScore(string name, string uiName, string uiShortName="")
		{
			UiName = uiName;
			UiShortName = uiShortName;
			Name = name;
			AllObjects.Add(this);
		}

		/// <summary>
		/// Returns a read-only wrapper over the live registry list, not a copy.
		/// </summary>
		public static ReadOnlyCollection<BenchmarkScore> GetAll()
		{
			return AllObjects.AsReadOnly();
		}

		override public string ToString()
		{
			return "BenchmarScore:" + Name;
		}

		/// <summary>
		/// Wraps GetByUIName and turns its KeyNotFoundException into a null return, so callers can
		/// test for absence instead of catching.
		/// </summary>
		public static BenchmarkScore FindByUiName(string scoreUIName)
		{
            try
            {
                return BenchmarkScore.GetByUIName(scoreUIName);
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
		}

		/// <summary>
		/// Does a linear, case-sensitive ordinal match on UiName and returns the first hit. For
		/// example, "Home score 2.0" yields Pcm85HomeScore, while "home score 2.0" or a null
		/// argument matches nothing and throws.
		/// </summary>
		public static BenchmarkScore GetByUIName(string scoreUIName)
		{
			foreach (BenchmarkScore score in BenchmarkScore.GetAll())
			{
				if(score.UiName.Equals(scoreUIName)) return score;
			}

            throw new KeyNotFoundException("Could not find BenchmarkScore with ui name: " + scoreUIName);
		}

		/// <summary>
		/// Works the same way as GetByUIName but matches on Name, for example "Pcm8StorageScore"
		/// yields Pcm8StorageScore, and throws when nothing matches.
		/// </summary>
		public static BenchmarkScore GetByName(string scoreName)
		{
			foreach (BenchmarkScore score in BenchmarkScore.GetAll())
			{
				if (score.Name.Equals(scoreName)) return score;
			}

			throw new KeyNotFoundException("Could not find BenchmarkScore with name: " + scoreName);
		}
	}
}

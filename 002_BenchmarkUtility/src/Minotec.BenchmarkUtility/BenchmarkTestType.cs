/*
 * Defines a static catalog of benchmark tests, each listing the products it belongs to, a version
 * string, an optional time estimate and a BaseType. The constructor adds each instance to
 * AllObjects and, unless its name is Pcm8Custom or Pcm8OpenCLTest, also to AllProper. Every query
 * except GetAll works only over AllProper and walks it in declaration order. Because of this, the
 * order of the static fields decides which match the last-match lookups return.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Minotec.BenchmarkUtility
{
	public class BenchmarkTestType
	{
		#region static
		/// <summary>
		/// Groups the versions of the same test, such as Pcm8Work and Pcm85Work under Work. None
		/// marks tests that have no such grouping.
		/// </summary>
		public enum BaseType
		{
			None,
			Work,
			Home,
			Creative,
			Storage,
			Adobe,
			Office
		}

		/// <summary>
		/// Both registry lists must stay above the test fields, since static initializers run in
		/// textual order and the constructor adds to them.
		/// </summary>
		private static List<BenchmarkTestType> AllObjects = new List<BenchmarkTestType>();
		private static List<BenchmarkTestType> AllProper = new List<BenchmarkTestType>();
		public static readonly BenchmarkTestType DMIceStorm = new BenchmarkTestType(new List<Product>{Product.DMark},
																					 "IceStorm", "IceStorm", "1.2.0");
		public static readonly BenchmarkTestType DMCloudGate = new BenchmarkTestType(new List<Product>{Product.DMark},
																					 "CloudGate", "CloudGate", "1.1.0");
		public static readonly BenchmarkTestType DMFireStrike = new BenchmarkTestType(new List<Product> { Product.DMark },
																					 "FireStrike", "FireStrike", "1.1.0");
		public static readonly BenchmarkTestType Pcm8Work = new BenchmarkTestType(new List<Product> { Product.PCMark8 , Product.PCMark8x},
																					 "Pcm8Work", "Work", "1.2.0", "15 - 25 min.", BaseType.Work);
		public static readonly BenchmarkTestType Pcm8Home = new BenchmarkTestType(new List<Product>{Product.PCMark8 , Product.PCMark8x},
																					 "Pcm8Home", "Home", "1.2.0", "20 - 45 min.", BaseType.Home);
		public static readonly BenchmarkTestType Pcm8Creative = new BenchmarkTestType(new List<Product>{Product.PCMark8 , Product.PCMark8x},
																					 "Pcm8Creative", "Creative", "1.2.0", "40 - 120 min.", BaseType.Creative);
		public static readonly BenchmarkTestType Pcm85Work = new BenchmarkTestType(new List<Product>{Product.PCMark8x},
																					 "Pcm85Work", "Work 2.0", "2.0.0", "15 - 25 min.", BaseType.Work);
		public static readonly BenchmarkTestType Pcm85Home = new BenchmarkTestType(new List<Product>{Product.PCMark8x},
																					 "Pcm85Home", "Home 2.0", "2.0.0", "20 - 45 min.", BaseType.Home);
		public static readonly BenchmarkTestType Pcm85Creative = new BenchmarkTestType(new List<Product>{Product.PCMark8x},
																					 "Pcm85Creative", "Creative 2.0", "2.0.0", "40 - 120 min.", BaseType.Creative);
		public static readonly BenchmarkTestType Pcm8Storage = new BenchmarkTestType(new List<Product>{Product.PCMark8 , Product.PCMark8x},
																					 "Pcm8Storage", "Storage", "1.2.0", "1 - 3 hours", BaseType.Storage);
		public static readonly BenchmarkTestType Pcm8ExpandedStorage = new BenchmarkTestType(new List<Product>{Product.PCMark8},
																					 "Pcm8ExpandedStorage", "ExpandedStorage", "1.2.0", "");
		public static readonly BenchmarkTestType Pcm85ExpandedStorage = new BenchmarkTestType(new List<Product>{Product.PCMark8x},
																					 "Pcm85ExpandedStorage", "ExpandedStorage 2.0", "2.0.0", "5 - 24 hours");
		public static readonly BenchmarkTestType Pcm8AdobeCreativeSuite = new BenchmarkTestType(new List<Product>{Product.PCMark8 , Product.PCMark8x},
																					 "Pcm8AdobeCreativeSuite", "AdobeCreativeSuite", "1.2.0", "30 - 50 min.", BaseType.Adobe);
		public static readonly BenchmarkTestType Pcm8MicrosoftOffice = new BenchmarkTestType(new List<Product> { Product.PCMark8 , Product.PCMark8x},
																					 "Pcm8MicrosoftOffice", "MicrosoftOffice", "1.2.0", "10 - 20 min.", BaseType.Office);
		public static readonly BenchmarkTestType Pcm8Custom = new BenchmarkTestType(new List<Product> { Product.PCMark8 , Product.PCMark8x},
																					 "Pcm8Custom", "Custom", "1.2.0", "");
		public static readonly BenchmarkTestType Pcm8OpenCLTest = new BenchmarkTestType(new List<Product> { Product.PCMark8 , Product.PCMark8x},
																					"Pcm8OpenCLTest", "OpenCL test", "1.2.0", "5 - 10 min.");
		#endregion

		public readonly List<Product> Products;
		public readonly string UiName;
		public readonly string Name;
		public readonly string TimeEstimate;
		public readonly string Version;
		public readonly BaseType baseType;


		/// <summary>
		/// The parameter TimeEstimate shares the field's name, so the assignment needs "this." to
		/// reach the field.
		/// </summary>
		private BenchmarkTestType(List<Product> products, string name, string uiName, string version, string TimeEstimate=null, BaseType baseType = BaseType.None)
		{
			Products = products;
			UiName = uiName;
			Name = name;
			Version = version;
			this.TimeEstimate = TimeEstimate;
			this.baseType = baseType;
			AllObjects.Add(this);
			// Exclusion from AllProper goes by exact name string. Renaming either of these two
			// tests would silently put it back into every proper-only query.
			if (name != "Pcm8Custom" && name != "Pcm8OpenCLTest")
				AllProper.Add(this);
		}

		public static ReadOnlyCollection<BenchmarkTestType> GetAll()
		{
			return AllObjects.AsReadOnly();
		}

		public static ReadOnlyCollection<BenchmarkTestType> GetAllProper()
		{
			return AllProper.AsReadOnly();
		}

		/// <summary>
		/// Builds a new list on each call from the proper tests only. For example, PCMark8 yields
		/// seven tests: Work, Home, Creative, Storage, ExpandedStorage, AdobeCreativeSuite and
		/// MicrosoftOffice, all at version 1.2.0.
		/// </summary>
		public static ReadOnlyCollection<BenchmarkTestType> GetTestsByProduct(Product product)
		{
			List<BenchmarkTestType> result = new List<BenchmarkTestType>();
			foreach (BenchmarkTestType test in AllProper)
			{
				if (test.BelongsToProduct(product))
					result.Add(test);
			}
			return result.AsReadOnly();
		}

		/// <summary>
		/// Product does not override Equals, so Contains compares references against the static
		/// Product instances.
		/// </summary>
		public bool BelongsToProduct(Product product)
		{
			return Products.Contains(product);
		}

		/// <summary>
		/// The loop does not break, so the last matching test wins, and the result is null when
		/// nothing matches. For example, (Work, "2.0.0") gives Pcm85Work, and (Work, "3.0.0") gives
		/// null.
		/// </summary>
		public static BenchmarkTestType GetTestByBaseTypeAndVersion(BaseType baseType, string version)
		{
			BenchmarkTestType retTest=null;

			foreach (BenchmarkTestType test in AllProper)
				if (test.baseType == baseType && test.Version==version)
					retTest = test;

			return retTest;
		}

		/// <summary>
		/// The last match in declaration order wins. Work gives Pcm85Work rather than Pcm8Work, and
		/// None gives Pcm85ExpandedStorage, the last None entry still in AllProper.
		/// </summary>
		public static BenchmarkTestType GetTestByBaseType(BaseType baseType)
		{
			BenchmarkTestType retTest = null;

			foreach (BenchmarkTestType test in AllProper)
				if (test.baseType == baseType)
					retTest = test;

			return retTest;
		}


		/// <summary>
		/// Collects versions in declaration order and deliberately skips None. Work gives ["1.2.0",
		/// "2.0.0"], Storage gives ["1.2.0"], and None gives an empty list.
		/// </summary>
		public static List<string> GetTestVersionsByBaseType(BaseType baseType)
		{
			List<string> versions = new List<string>();

			foreach (BenchmarkTestType test in AllProper)
				if (test.baseType == baseType && test.baseType!=BaseType.None)
					versions.Add(test.Version);

			return versions;
		}

		public override string ToString()
		{
			return "BenchmarkTestType:" + this.Name;
		}
	}
}

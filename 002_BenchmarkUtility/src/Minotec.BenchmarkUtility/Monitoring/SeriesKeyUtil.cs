/*
 * Rebuilds a series key from its text name, the inverse of the keys' Name properties. The
 * one-argument overload splits off the sampling info after ':' and passes the rest to the
 * two-argument overload. That overload splits on '/', resolves the data source and variable type,
 * and tries the concrete key types in a fixed order. Names that match none of them still produce
 * an UnrecognizedKey rather than an error.
 */
using System;
using System.Linq;

namespace Minotec.BenchmarkUtility.Monitoring
{
	public class SeriesKeyUtil
	{
		 
		public static SeriesKey parseByName(string keyName, SamplingInfo samplingInfo)
		{
			string[] names = keyName.Split('/');

			if (names.Length < 2)
				throw new ArgumentException("SeriesKey Name is invalid. It should at least contain source id and some key separated by '/': " + keyName);

			DataSourceType dsType = DataSourceType.FindByName(names[0]);
			VariableType varType = VariableType.FindByName(names[1]);
			// If either lookup falls back to Unknown, the name goes straight to UnrecognizedKey.
			if (dsType != DataSourceType.Unknown && varType != VariableType.Unknown)
			{
				// Example: "CPUID/ProcessorCoreClockFrequency/0/3" becomes processor 0, core 3. A
				// core variable type with a different part count falls through to the later
				// checks, and int.Parse throws for non-numeric indices.
				if (names.Length == 4 && CpuCoreSeriesKey.VariableTypes.Contains(varType))
				{
					int processorIndex = int.Parse(names[2], System.Globalization.CultureInfo.InvariantCulture);
					int coreIndex = int.Parse(names[3], System.Globalization.CultureInfo.InvariantCulture);
					return new CpuCoreSeriesKey(samplingInfo, dsType, varType, processorIndex, coreIndex);
				}

				if (GpuSeriesKey.VariableTypes.Contains(varType))
				{
					// Everything after the second part is rejoined with '/', so a GPU name that
					// itself contains '/' survives.
					string gpuName = string.Join("/", names.Skip(2).ToArray());
					return new GpuSeriesKey(samplingInfo, dsType, varType, gpuName);
				}

				if (CpuSeriesKey.VariableTypes.Contains(varType))
				{
					return new CpuSeriesKey(samplingInfo, dsType, varType);
				}

				// These two checks compare the whole name against the singleton's name and return
				// the singleton, ignoring the samplingInfo argument.
				if (keyName == RunTimeSeriesKey.Instance.NameWithoutSamplingInfo)
				{
					return RunTimeSeriesKey.Instance;
				}

				if (keyName == EventSeriesKey.Instance.NameWithoutSamplingInfo)
				{
					return EventSeriesKey.Instance;
				}
			}

			// create unrecognized if we can't identify it 
			return new UnrecognizedKey(samplingInfo, keyName);
		}


		 

		 
		public static SeriesKey parseByName(string keyName)
		{
			// Exactly one ':' is allowed: "CPUID/ProcessorCoreTemperature/0/1:I1000" splits into
			// the key part and "I1000".
			string[] names = keyName.Split(':');

			if (names.Length != 2)
				throw new ArgumentException("SeriesKey Name and sampling info combination is invalid: " + keyName);

			SamplingInfo samplingInfo = new SamplingInfo(names[1]);

			return parseByName(names[0], samplingInfo);
		}
	}
}

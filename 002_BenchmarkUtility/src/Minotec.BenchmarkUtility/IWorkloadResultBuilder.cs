using System;
using System.Xml.Linq;

namespace Minotec.BenchmarkUtility
{
	/// <summary>
	/// Interface for creating results for the workload so we don't need to put all
	/// the result manipulation code into the workload itself
	/// </summary>
	public interface IWorkloadResultBuilder
	{
		/// <summary>
		/// Clear internal values of the resultBuilder
		/// </summary>
		void Clear ();

		/// <summary>
		/// Sets the results XML. Used for example if workload results are adjusted on run time.
		/// </summary>
		/// <param name="results"></param>
		void SetResults (XElement results);
		
		/// <summary>
		/// Returns the results as XElement
		/// </summary>
		/// <returns>XElement containing results</returns>
		XElement GetResults ();

		/// <summary>
		/// Returns the results as string.
		/// </summary>
		/// <returns>String containing the XML of results</returns>
		string GetXMLString ();

		/// <summary>
		/// Add a workload primary score display quantity, for example "Frames per second". This
		/// will be displayed in the benchmark UI.
		/// </summary>
		/// <param name="unit">Unit for quantity "fps"</param>
		/// <param name="value">Score value</param>
		void AddPrimaryResult (string unit, double value);
		/// <summary>
		/// Same as the two-argument form but with an explicit quantity name.
		/// </summary>
		void AddPrimaryResult (string quantity, string unit, double value);
		/// <summary>
		/// Because the long and double overloads sit side by side, an int argument such as 5 binds
		/// to the long overload: int to long is the better conversion.
		/// </summary>
		void AddPrimaryResult (string unit, long value);
		void AddPrimaryResult (string quantity, string unit, long value);

		/// <summary>
		/// Add a workload secondary score quantity, for example "Fog effect rendering time".
		/// </summary>
		/// <param name="quantity">The quantity to be added</param>
		/// <param name="unit">The unit that the quantity represents, for example "ms"</param>
		/// <param name="value">The value of the quantity</param>
		void AddSecondaryResultValue (string quantity, string unit, double value);
		/// <summary>
		/// Long twin of the double overload above; int arguments bind here.
		/// </summary>
		void AddSecondaryResultValue (string quantity, string unit, long value);
		
		/// <summary>
		/// Add a quantity to the workload result storage to specify what
		/// exactly the workload results mean.
		/// </summary>
		/// <param name="shortName">Quantity's short name. This is used to mark the units
		/// when adding results, for example "fr"</param>
		/// <param name="description">Quantity's full description, for example "Frame Rate"</param>
		void AddQuantity (string shortName, string description);
		
		/// <summary>
		/// Add a workload checksum. Used to validate the workload has run correctly on the
		/// server side.
		/// </summary>
		/// <param name="checksum">The checksum to be added</param>
		void AddChecksum (string checksum);
		
		/// <summary>
		/// Use for quickly turning log verbosity parameter at runtime
		/// </summary>
		bool VerboseLog { get; set; }

		/// <summary>
		/// Add a workload log entry.
		/// </summary>
		/// <param name="verbose">Is this a verbose log entry? Verbose log entries will be present in the XML
		/// file when exporting the results XML, but not when uploading results online</param>
		/// <param name="quantity">The quantity this log entry has value for, for example "Frame Rate"</param>
		/// <param name="unit">The unit the log value is in, for example "fps"</param>
		/// <param name="time">The time the log entry was made</param>
		/// <param name="value">The value of the quantity</param>
		void Log (bool verbose, string quantity, string unit, long time, object value);
		/// <summary>
		/// Non-verbose forms of the full Log above. Each one has a LogVerbose twin with the same
		/// parameters below.
		/// </summary>
		void Log (string quantity, string unit, long time, object value);
		void Log (string unit, long  time, object value);
		/// <summary>
		/// An int time converts to long here. A single argument of any type, a string included,
		/// goes to Log(object) instead.
		/// </summary>
		void Log (long  time, object message);
		void Log (object message);
		/// <summary>
		/// Verbose entries are kept in exported XML but not uploaded online.
		/// </summary>
		void LogVerbose (string quantity, string unit, long time, object value);
		void LogVerbose (string unit, long time, object value);
		void LogVerbose (long time, object message);
		void LogVerbose (object message);
	}
}

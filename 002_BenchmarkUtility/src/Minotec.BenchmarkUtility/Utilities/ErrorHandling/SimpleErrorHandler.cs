using System.Diagnostics;

namespace Minotec.BenchmarkUtility.Utilities.ErrorHandling
{
	/// <summary>
	/// Handles errors that are only logged: writes them to the trace and reports them to OnError listeners.
	/// </summary>
	public class SimpleErrorHandler
	{
		/// <summary>
		/// Created once at type initialization. The private constructor keeps this the only
		/// instance.
		/// </summary>
		private static readonly SimpleErrorHandler m_Instance = new SimpleErrorHandler();

		public static SimpleErrorHandler Instance
		{
			get { return m_Instance; }
		}

		/// <summary>
		/// Raised for each handled error.
		/// </summary>
		public event ErrorEventHandler OnError;

		private SimpleErrorHandler()
		{
		}

		public void Handle(Error error)
		{
			Trace.WriteLine(error.TopicString + " " + error.MessageCodeString + ": " + error.ShortHelpfulMessage + "\n" + error.LongDetailedError);

			// Copying the delegate first means an unsubscribe between the null check and the call
			// cannot leave a null to invoke.
			ErrorEventHandler handler = OnError;
			if (handler != null)
			{
				handler(error);
			}
		}
	}
}

/*
 * Wraps a runtime unhandled exception as an error with the General topic and the fixed code
 * unknown_generic_error. Through AbstractError's rules, that makes it fatal and shown in a modal
 * dialog.
 */
using System;
using System.Management;

namespace Minotec.BenchmarkUtility
{
	public class ErrorUnhandledException : AbstractError
	{
        
		UnhandledExceptionEventArgs unhandledExceptionEventArgs;
		object sender;
		MessageCodeEnum messageCode;

		public ErrorUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			this.messageCode = MessageCodeEnum.unknown_generic_error;
			this.sender = sender;
			this.unhandledExceptionEventArgs = e;
		}

		public override ErrorTopic Topic
		{
			get
			{
				return ErrorTopic.General;
			}
		}

		public override string ShortHelpfulMessage
		{
			get
			{
				return "Unexpected error";
			}
		}

		/// <summary>
		/// Joins the exception object's text and the event args' text with a newline, so
		/// ExceptionObject must be non-null.
		/// </summary>
		public override string LongDetailedError
		{
			get
			{
				return unhandledExceptionEventArgs.ExceptionObject.ToString() + "\n" + unhandledExceptionEventArgs.ToString();
			}
		}

		protected override MessageCodeEnum MessageCode
		{
			get
			{
					return this.messageCode;
			}
		}

		public override string Sender
		{
			get
			{
				return sender.ToString();
			}
		}
	}
}

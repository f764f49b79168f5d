/*
 * Represents an error with the General topic. Through AbstractError's rules it is always fatal and
 * is shown in a modal dialog unless its code is workload_canceled. The detailed text comes either
 * from an exception's full ToString output or from a caller-supplied string.
 */
using System;
using System.Management;

namespace Minotec.BenchmarkUtility
{
	public class GeneralError : AbstractError
	{
		private string shortMessage;
		private string detailedMessage;
		private MessageCodeEnum messageCode;
		private object sender;

		/// <summary>
		/// The exception must be non-null, since ToString is called on it during construction.
		/// </summary>
		public GeneralError(object sender, MessageCodeEnum messageCode, string shortMessage, Exception e)
		{
			this.messageCode = messageCode;
			this.shortMessage = shortMessage;
			this.detailedMessage = e.ToString(); // The cause includes the entire exception stack trace.
			this.sender = sender;
		}

		public GeneralError(object sender, MessageCodeEnum messageCode, string shortMessage, string detailedMessage)
		{
			this.messageCode = messageCode;
			this.shortMessage = shortMessage;
			this.detailedMessage = detailedMessage;
			this.sender = sender;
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
				return this.shortMessage;
			}
		}

		public override string LongDetailedError
		{
			get
			{
				return this.detailedMessage;
			}
		}

		protected override MessageCodeEnum MessageCode
		{
			get
			{
				return this.messageCode;
			}
		}

		/// <summary>
		/// A null sender throws only when this property is read.
		/// </summary>
		public override string Sender
		{
			get
			{
				return sender.ToString();
			}
		}
	}
}

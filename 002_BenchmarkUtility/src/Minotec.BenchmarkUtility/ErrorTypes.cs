/*
 * Provides the shared base for errors plus a log-only variant and string helpers for error
 * messages. AbstractError derives its localization key, display mode and fatality from the
 * MessageCode and Topic that each subclass supplies. LogOnlyError simply stores the values passed
 * to it. ErrorMessageUtil inspects raw message text for markers and pulls out a setting name.
 */
using System;
using System.Management;

namespace Minotec.BenchmarkUtility
{
	public abstract class AbstractError : Error
	{
		protected abstract MessageCodeEnum MessageCode { get; }

		public virtual Uri SupportUri
		{
			get
			{
				return null;
			}
		}

		public abstract ErrorTopic Topic { get; }

		/// <summary>
		/// Produces keys like "error.invalid_arguments" from the enum member name.
		/// </summary>
		public virtual string LocalizationKey
		{
			get
			{
				return "error." + MessageCodeString;
			}
		}

		/// <summary>
		/// The workload_canceled check comes first, so a canceled workload is shown as a
		/// notification even when its topic would otherwise choose a dialog. For example, topic
		/// Initialization with code invalid_arguments gives a modal dialog, and topic
		/// Initialization with any other code gives a notification.
		/// </summary>
		public virtual ErrorVisualization Visualization
		{
			get
			{
				if (MessageCode == MessageCodeEnum.workload_canceled)
				{
					return ErrorVisualization.Notification;
				}
				else if(Topic == ErrorTopic.Workload || Topic == ErrorTopic.General || MessageCode == MessageCodeEnum.invalid_arguments)
				{
					return ErrorVisualization.ModalDialogBox;
				}
				else
				{
					return ErrorVisualization.Notification;
				}
			}
		}

		public abstract string ShortHelpfulMessage { get; }

		public abstract string LongDetailedError { get; }

		/// <summary>
		/// Only the General topic counts as fatal unless a subclass overrides this.
		/// </summary>
		public virtual bool IsFatal
		{
			get
			{
				if (Topic == ErrorTopic.General)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		public string MessageCodeString
		{
			get
			{
				return Enum.GetName(typeof(MessageCodeEnum), MessageCode);
			}
		}

		public string TopicString
		{
			get
			{
				return Enum.GetName(typeof(ErrorTopic), Topic);
			}
		}

		public abstract string Sender { get; }

		public virtual bool IsSupportUriAutoOpen
		{
			get
			{
				return false;
			}
		}
	};

	/// <summary>
	/// Reports the Initialization topic, so it is not fatal and is shown as a notification unless
	/// its code is invalid_arguments.
	/// </summary>
	public class LogOnlyError : AbstractError
	{
		private string shortMessage;
		private string detailedMessage;
		private MessageCodeEnum messageCode;
		private object sender;

		/// <summary>
		/// The exception must be non-null, because its ToString text becomes the detailed message.
		/// </summary>
		public LogOnlyError(object sender, MessageCodeEnum messageCode, string shortMessage, Exception e)
		{
			this.messageCode = messageCode;
			this.shortMessage = shortMessage;
			this.detailedMessage = e.ToString(); // The cause includes the entire exception stack trace.
			this.sender = sender;
		}

        public LogOnlyError(object sender, MessageCodeEnum messageCode, string shortMessage, string detailedMessage)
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
                return ErrorTopic.Initialization;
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
		/// Calls ToString on the stored sender when read, so a null sender fails here rather than
		/// in the constructor.
		/// </summary>
		public override string Sender
		{
			get
			{
				return sender.ToString();
			}
		}
	}

	public class ErrorMessageUtil
	{
		/// <summary>
		/// Returns false for null and otherwise does a substring search for the marker.
		/// </summary>
		public static bool IsFocusLostError(string errorMessage)
		{
			return (errorMessage != null && errorMessage.Contains("window_focus_lost"));
		}


        public static bool IsCustomSettingInDefaultRunError(string errorMessage)
        {
            return (errorMessage != null && errorMessage.Contains("setting_not_supported_in_default_run"));
        }

        /// <summary>
        /// Captures the word after "Setting ". For example, "Setting Resolution not allowed" gives
        /// "Resolution", and text with no match gives "". This method has no null check, and
        /// Regex.Match throws on null input.
        /// </summary>
        public static string GetSetting(string errorMessage)
        {
            var regex = new System.Text.RegularExpressions.Regex(@"Setting (?<setting>[\w]+)");
            var match = regex.Match(errorMessage);
            if (match.Success)
            {
                return match.Groups["setting"].Value;
            }
            else
            {
                return "";
            }
        }
	}
}

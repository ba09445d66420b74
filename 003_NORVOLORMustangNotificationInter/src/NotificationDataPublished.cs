/*
 * Carries one published notification with its multi-language DisplayString, log text, severity,
 * time and scope, and turns it into a NotificationData for a single culture. Every shorter
 * constructor chains into the seven-argument one, using DateTime.Now for a missing time,
 * Information for a missing severity and Application for a missing scope. GetNotificationData then
 * picks one translation and trims it to a length limit. No constructor sets ReceiptOrder or
 * NotificationId, so they are copied as they stand.
 */
using System;
using System.Resources;
using System.Runtime.Serialization;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Notification.Interfaces
{
	[DataContract(Namespace = NORVOLORNamespace.NotificationNamespace)]
	public class NotificationDataPublished
	{
		/// <summary>
		/// Every overload below ends here; it stores the given DisplayString reference as passed,
		/// without copying it.
		/// </summary>
		public NotificationDataPublished(int senderId, int messageId, DisplayString displayMessages,
			string logMessage, DateTime timeStamp, Severity severity, Scope scope)
		{
			SenderId = senderId;
			MessageId = messageId;
			DisplayMessages = displayMessages;
			LogMessage = logMessage;
			Severity = severity;
			TimeStamp = timeStamp;
			Severity = severity;
			Scope = scope;
		}

		public NotificationDataPublished(int senderId, int messageId, DisplayString displayMessages,
			string logMessage, DateTime timeStamp, Severity severity)
			: this(senderId, messageId, displayMessages, logMessage, timeStamp, severity, Scope.Application)
		{
		}

		/// <summary>
		/// The time defaults to the local DateTime.Now at construction, not at sending.
		/// </summary>
		public NotificationDataPublished(int senderId, int messageId, DisplayString displayMessages,
			string logMessage)
			: this(senderId, messageId, displayMessages, logMessage, DateTime.Now, Severity.Information, Scope.Application)
		{
		}

		public NotificationDataPublished(int senderId, int messageId, DisplayString displayMessages,
			string logMessage, DateTime timeStamp)
			: this(senderId, messageId, displayMessages, logMessage, timeStamp, Severity.Information, Scope.Application)
		{
		}

		public NotificationDataPublished(int senderId, int messageId, DisplayString displayMessages,
			string logMessage, Severity severity)
			: this(senderId, messageId, displayMessages, logMessage, DateTime.Now, severity, Scope.Application)
		{
		}

		public NotificationDataPublished(int senderId, int messageId, DisplayString displayMessages,
			string logMessage, Severity severity, Scope scope)
			: this(senderId, messageId, displayMessages, logMessage, DateTime.Now, severity, scope)
		{
		}

		/// <summary>
		/// Builds the flattened, single-language view for subscribers; DisplayMessages must not be
		/// null here, and ContainsDisplayData can be checked first.
		/// </summary>
		public NotificationData GetNotificationData(string cultureName, int maxAllowedStringLength)
		{
			var notificationData = new NotificationData
			{
				SenderId = SenderId,
				MessageId = MessageId,
				Scope = Scope,
				TimeStamp = TimeStamp,
				Severity = Severity,
				ReceiptOrder = ReceiptOrder,
				NotificationId = NotificationId
			};

			// An unknown culture name makes GetMatchingTranslation fall back to the best match for
			// the current culture instead of throwing.
			notificationData.DisplayMessage = DisplayMessages.GetMatchingTranslation(cultureName);

			if (notificationData.DisplayMessage.Length > maxAllowedStringLength)
			{
				// Keeps the result exactly maxAllowedStringLength long: with a limit of 10 and a
				// 15-character message, the first 9 characters plus the ellipsis give 10. The
				// limit must be at least 1, or Substring throws.
				notificationData.DisplayMessage = notificationData.DisplayMessage.Substring(0, maxAllowedStringLength - 1) + "…";
			}

			return notificationData;
		}

		/// <summary>
		///     Check the data held is actually holding available data.
		/// </summary>
		/// <returns>True if the displaymessages property is valid and has data, false otherwise.</returns>
		public bool ContainsDisplayData()
		{
			return DisplayMessages != null && DisplayMessages.ContainsDisplayData();
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public string LogMessage { get; set; }

		[System.Runtime.Serialization.DataMemberAttribute()]
		public DisplayString DisplayMessages { get; set; }

		[System.Runtime.Serialization.DataMemberAttribute()]
		public int SenderId { get; set; }

		[System.Runtime.Serialization.DataMemberAttribute()]
		public int MessageId { get; set; }

		[System.Runtime.Serialization.DataMemberAttribute()]
		public Severity Severity { get; set; }

		[System.Runtime.Serialization.DataMemberAttribute()]
		public DateTime TimeStamp { get; set; }

		[System.Runtime.Serialization.DataMemberAttribute()]
		public int ReceiptOrder { get; set; }

		[System.Runtime.Serialization.DataMemberAttribute()]
		public Guid NotificationId { get; set; }

		[System.Runtime.Serialization.DataMemberAttribute()]
		public Scope Scope { get; set; }
	}
}

using System;
using System.Collections.Generic;
using System.ServiceModel;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Notification.Interfaces
{
	/// <summary>
	/// A session is required so that the callback channel stays bound to the calling publisher for
	/// dismissal and connection-state events.
	/// </summary>
	[ServiceContract(
		CallbackContract = typeof(INotificationPublisherCallback),
		SessionMode = SessionMode.Required,
		Namespace = NORVOLORNamespace.NotificationNamespace)]
	public interface INotificationPublisher
	{
		// Determine the current connection state.
		[OperationContract]
		S3CloudConnectionState GetS3CloudConnectionState();

		// To initialise notifier since service cannot be created as a constructor injected service.
		[OperationContract]
		void Initialise();

		/// <summary>
		/// The data goes to the user's notification queue, and Scope decides whether it reaches
		/// only this application or is broadcast.
		/// </summary>
		[OperationContract]
		// Allow the notification publisher to pass in a notification data item (Msg, user token, severity, time, id)
		// for which we add onto our collection of current notifications for this user allocated to a queue
		void SendNotification(NotificationDataPublished notification);

		/// <summary>
		/// The pair of senderId and messageId identifies the notification, and dismissal affects
		/// every user.
		/// </summary>
		[OperationContract]
		// Dismiss all notifications with the given sender and message id from all users.
		void DismissNotification(int senderId, int messageId);

		/// <summary>
		/// The state dictionary travels as serialized strings, so keys and values must be plain
		/// text.
		/// </summary>
		[OperationContract]
		// Send a notification to the experiment notification area.
		void SendExperimentNotification(Guid experimentId, Guid userId, string sourceSoftwareName, string sourceSoftwareVersion, DisplayString description, IDictionary<string, string> state);
	}
}

using System.Collections.Generic;
using System.ServiceModel;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Notification.Interfaces
{
	/// <summary>
	/// A session is required so that the list-change callbacks reach this subscriber.
	/// </summary>
	[ServiceContract(
		CallbackContract = typeof(INotificationSubscriberCallback),
		SessionMode = SessionMode.Required,
		Namespace = NORVOLORNamespace.NotificationNamespace)]
	public interface INotificationSubscriber
	{
		#region Shared properties

		// Get the max number of notifications we can pull out of the repository (note that this does not suggest they're
		// all visible to show, it's literally the max count of all notifications).
		[OperationContract]
		int MaxCount();

		#endregion

		#region Unfiltered accessor methods

		// Get a sub-count of the repository. Start at a point 'start', get a maximum of 'count' notifications.
		[OperationContract]
		IList<NotificationData> GetUnfilteredList(int start, int count, string cultureName);

		// Get the count of the maximum number of unfiltered notifications available to see.
		[OperationContract]
		int GetUnfilteredCount();

		// Dismiss (i.e. remove) all the notification information with the same id as the given one from this user's perspective.
		[OperationContract]
		void DismissNotifications(int senderId, int messageId);

		// Dismiss (i.e. remove) all the notification information for this user.
		[OperationContract]
		void DismissAll();

		#endregion

		#region Filtered accessor methods

		// Get a sub-count of the repository. Start at a point 'start', get a maximum of 'count' notifications.
		[OperationContract]
		IList<NotificationData> GetFilteredList(int start, int count, string cultureName);

		// Get the count of the maximum number of filtered notifications available to see.
		[OperationContract]
		int GetFilteredCount();

		// Get a sub-count of the repository. Start at a point 'start', get a maximum of 'count' notifications.
		[OperationContract]
		IList<NotificationData> GetBroadcastList(int start, int count, string cultureName);

		// Get the count of the maximum number of broadcast notifications available to see.
		[OperationContract]
		int GetBroadcastCount();

		#endregion
		
		/// <summary>
		/// Acts on one notification by its unique id, unlike DismissNotifications, which takes a
		/// sender and message id.
		/// </summary>
		[OperationContract]
		void HideNotification(System.Guid notificationId);
	}
}

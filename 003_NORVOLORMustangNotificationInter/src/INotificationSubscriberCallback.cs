/*
 * Callback contract that the notification service calls one-way to tell a subscriber that its full
 * or filtered list changed.
 */
using System.ServiceModel;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Notification.Interfaces
{
	[ServiceContract(Namespace = NORVOLORNamespace.NotificationNamespace)]
	public interface INotificationSubscriberCallback
	{
		[OperationContract(IsOneWay = true)]
		void ListChanged();

		[OperationContract(IsOneWay = true)]
		void FilteredListChanged();
	}
}

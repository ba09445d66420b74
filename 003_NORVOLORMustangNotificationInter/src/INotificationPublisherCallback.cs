using System.ServiceModel;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Notification.Interfaces
{
	/// <summary>
	///     This enables the callback from the remote notification system.
	/// </summary>
	[ServiceContract(Namespace = NORVOLORNamespace.NotificationNamespace)]
	public interface INotificationPublisherCallback
	{
		/// <summary>
		/// One-way calls return without waiting for the publisher, so the service cannot learn
		/// whether the callback was handled.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void NotificationDismissed(int senderId, int messageId);

		/// <summary>
		/// Both states are passed, so a receiver can react to a transition without remembering the
		/// previous state.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void S3CloudConnectionStateChanged(S3CloudConnectionState previousState, S3CloudConnectionState newState);
	}
}

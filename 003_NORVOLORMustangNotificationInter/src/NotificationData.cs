using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Notification.Interfaces
{
	/// <summary>
	/// ImmutableObject only tells designers the type is read-only; the setters stay public so the
	/// serializer can fill them.
	/// </summary>
	[DataContract(Namespace = NORVOLORNamespace.NotificationNamespace)]
	[ImmutableObject(true)]
	public class NotificationData
	{
		[System.Runtime.Serialization.DataMemberAttribute()]
		public int SenderId { get; set; }

		[System.Runtime.Serialization.DataMemberAttribute()]
		public int MessageId { get; set; }

		/// <summary>
		/// Virtual so that derived types can compute the message text.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
		public virtual string DisplayMessage { get; set; }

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

		/// <summary>
		///     Returns the DisplayMessage property of the notification data for viewing. Derived classes can override this method
		///     to return a different ToString representation.
		/// </summary>
		/// <returns>The DisplayMessage property of the notification data</returns>
		public override string ToString()
		{
			// Null when the message was never set.
			return DisplayMessage;
		}
	}
}

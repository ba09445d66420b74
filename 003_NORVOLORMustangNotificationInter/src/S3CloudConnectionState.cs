/*
 * Data-contract enum of cloud connection states, returned by GetS3CloudConnectionState and passed,
 * old and new, to S3CloudConnectionStateChanged.
 */
using System.Runtime.Serialization;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Notification.Interfaces
{
	[DataContract(Name = "S3CloudConnectionState", Namespace = NORVOLORNamespace.NotificationNamespace)]
	public enum S3CloudConnectionState
	{
		[EnumMember]
		Unknown,
		[EnumMember]
		NotConfigured,
		[EnumMember]
		NotPermitted,
		[EnumMember]
		NoConnection,
		[EnumMember]
		Connected,
		[EnumMember]
		SendFailure
	}
}

/*
 * Data-contract enum of notification severity levels; constructors that omit a severity use
 * Information.
 */
using System.Runtime.Serialization;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Notification.Interfaces
{
	[DataContract(Namespace = NORVOLORNamespace.NotificationNamespace)]
	public enum Severity
	{
		[EnumMember]
		Information,
		[EnumMember]
		Warning,
		[EnumMember]
		Error
	}
}

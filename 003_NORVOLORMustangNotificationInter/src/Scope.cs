/*
 * Data-contract enum marking a notification as application-scoped or broadcast; Application is the
 * constructor default.
 */
using System.Runtime.Serialization;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Notification.Interfaces
{
    [DataContract(Namespace = NORVOLORNamespace.NotificationNamespace)]
    public enum Scope
    {
        [EnumMember]
        Application,
        [EnumMember]
        Broadcast
    }
}

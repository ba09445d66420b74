/*
 * Lists stop modes serialized by member name, with Unknown = 0 as the value of an unset field.
 */
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed
{
    [DataContract(Namespace = "http://analyzer.example/saturn/common/ed", Name = "EdStopMode")]
    public enum EdStopMode
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        Graceful,

        [EnumMember]
        Immediate
    }
}

/*
 * Lists synchronization modes serialized by member name in the data contract, with Unknown = 0 as
 * the value an unassigned field holds.
 */
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed
{
    [DataContract(Namespace = "http://analyzer.example/saturn/common/ed", Name = "EdSynchronizationMode")]
    public enum EdSynchronizationMode
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        Unsynchronized,

        [EnumMember]
        Synchronized
    }
}

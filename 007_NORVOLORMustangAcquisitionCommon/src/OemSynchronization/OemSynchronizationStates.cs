/*
 * Flags that describe the OEM synchronization state. The values are powers of two so they can be
 * combined, e.g. Scanning | Stopping = 3, and None (0) means neither flag is set.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.OemSynchronization
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    [DataContract(Namespace = "http://vendor.example/saturn/common/oemsynchronization", Name = "OemSynchronizationStates")]
    [JsonConverter(typeof(StringEnumConverter))]
    [System.Flags]
    public enum OemSynchronizationStates
    {
        [EnumMember]
        None = 0,

        [EnumMember]
        Scanning = 1,

        [EnumMember]
        Stopping = 2,
    }
}

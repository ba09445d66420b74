using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition
{
    /// <summary>
    /// Defines synchronization targets for use in acquisition
    /// </summary>
    [DataContract(
        Name = "SynchronizationTarget",
        Namespace = "http://contracts.example/saturn/common/acquisition")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SynchronizationTarget
    {
        /// <summary>
        /// Unknown is the default 0 and differs from None, which is 4. The values are explicit, so
        /// reordering members does not change them.
        /// </summary>
        [EnumMember()]
        Unknown = 0,

        /// <summary>Synchronize on the Apollo pixel signal.</summary>
        [EnumMember()]
        Apollo = 1,

        /// <summary>Use E2H without termination.</summary>
        [EnumMember()]
        E2H_WithoutTermination = 2,

        /// <summary>Use E2H with termination.</summary>
        [EnumMember()]
        E2H_WithTermination = 3,

        /// <summary>None</summary>
        [EnumMember()]
        None = 4,

    }
}

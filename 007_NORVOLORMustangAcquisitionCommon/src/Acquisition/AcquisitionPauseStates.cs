using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition
{
    /// <summary>
    ///     Acquisition pause states
    /// </summary>
    [DataContract(
        Name = "AcquisitionPauseState",
        Namespace = "http://contracts.example/saturn/common/acquisition")]
    [JsonConverter(typeof(StringEnumConverter))]
    [Flags]
    public enum AcquisitionPauseStates
    {
        /// <summary>
        /// Unset - pauses are not in effect
        /// </summary>
        [EnumMember]
        None = 0x0,

        /// <summary>
        /// A client or internal request to pause acquisition
        /// </summary>
        [EnumMember]
        ClientInternalRequest = 0x1,

        /// <summary>
        /// A request to pause acquisition for a drift correction cycle
        /// </summary>
        [EnumMember]
        DriftCorrection = 0x2
    }
}

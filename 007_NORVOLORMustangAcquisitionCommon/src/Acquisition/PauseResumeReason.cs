using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition
{
    [DataContract(
        Name = "PauseResumeReason",
        Namespace = "http://contracts.example/saturn/common")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PauseResumeReason
    {
        /// <summary>
        /// This is the default value 0, and ToAcquisitionPauseState throws for it.
        /// </summary>
        [EnumMember()]
        Unknown = 0,
        
        /// <summary>
        /// A client internal or request to pause acquisition
        /// </summary>
        [EnumMember()]
        ClientInternalRequest,

        /// <summary>
        /// A request to pause acquisition for a drift correction cycle
        /// </summary>
        [EnumMember()]
        DriftCorrection
    }
}

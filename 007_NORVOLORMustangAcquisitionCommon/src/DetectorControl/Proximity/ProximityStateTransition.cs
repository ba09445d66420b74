/*
 * Names the proximity state changes reported through the StateTransitionEvent property id. JSON
 * and data-contract serialization write them by member name.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Proximity
{
    /// <summary>
    /// property ToString can be used for UI . (Remove unnecessary letters)
    /// </summary>
    [DataContract( Namespace = @"http://norvolor.dorlezo.instruments.com/saturn/common/detectorcontrol/proximity" )]
    [JsonConverter( typeof( StringEnumConverter ) )]
    public enum ProximityStateTransition
    {
        /// <summary>
        /// Implicit numbering makes Unknown 0, the default. ManOff here is 4, which is separate
        /// from ProximityState.ManOff at 3.
        /// </summary>
        [EnumMember]
        Unknown,

        [EnumMember]
        ConfigOn,

        [EnumMember]
        ConfigOff,

        [EnumMember]
        ManOn,

        [EnumMember]
        ManOff,

        [EnumMember]
        AutoOffStart,

        [EnumMember]
        AutoOffEnd,

        [EnumMember]
        AutoOnStart,

        [EnumMember]
        AutoOnEnd
    }
}

using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Interlock
{
    /// <summary>
    /// Unknown and ResetState share the value 0, so a reset reads back as Unknown. With duplicate
    /// values the name chosen on serialisation depends on the serialiser, and callers should not
    /// compare names.
    /// </summary>
    [DataContract( Namespace = @"http://norvolor.dorlezo.instruments.com/saturn/common/detectorcontrol/interlock" )]
    [JsonConverter( typeof( StringEnumConverter ) )]
    public enum InterlockState

    {
        /// <summary>
        /// Unknown state.
        /// </summary>
        [EnumMember]
        Unknown,

        /// <summary>
        /// An alias of Unknown, not a distinct state. Giving it its own value would shift
        /// AllowMovement and PreventMovement and break stored numbers.
        /// </summary>
        [EnumMember]
        ResetState = Unknown,

        /// <summary>
        /// Interlocks do not prevent movement.
        /// </summary>
        [EnumMember]
        AllowMovement,

        /// <summary>
        /// Interlocks prevent movement.
        /// </summary>
        [EnumMember]
        PreventMovement,
    };
}

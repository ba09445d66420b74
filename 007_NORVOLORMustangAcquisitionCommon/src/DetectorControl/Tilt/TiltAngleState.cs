using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Tilt
{
    /// <summary>
    /// Unknown is 0 as the default. The remaining members follow alphabetically, so inserting one
    /// shifts every later numeric value.
    /// </summary>
    [DataContract( Namespace = @"http://norvolor.dorlezo.instruments.com/saturn/common/detectorcontrol/tilt" )]
    [JsonConverter( typeof( StringEnumConverter ) )]
    public enum TiltAngleState
    {
        /// <summary>
        /// The angle state of the detector is unknown.
        /// </summary>
        [EnumMember]
        Unknown,

        /// <summary>
        /// The angle state of the detector is above 'home' and known.
        /// </summary>
        [EnumMember]
        AboveHome_Known,

        /// <summary>
        /// The angle state of the detector is above 'home' and unknown.
        /// </summary>
        [EnumMember]
        AboveHome_Unknown,

        /// <summary>
        /// The angle state of the detector is below 'home' and known.
        /// </summary>
        [EnumMember]
        BelowHome_Known,

        /// <summary>
        /// The angle state of the detector is below 'home' and unknown.
        /// </summary>
        [EnumMember]
        BelowHome_Unknown,

        /// <summary>
        /// Detector reached minimum tilt (saturated)
        /// </summary>
        [EnumMember]
        Bottom,

        /// <summary>
        /// The tilt soft limit is reached.
        /// </summary>
        [EnumMember]
        DownwardsSoftLimit,

        /// <summary>
        /// A fault state with no doc comment. It sits between the soft-limit and home states, so
        /// its numeric value depends on that order.
        /// </summary>
        [EnumMember]
        Fault,

        /// <summary>
        /// Detector reached home tilt.
        /// </summary>
        [EnumMember]
        Home,

        /// <summary>
        /// Detector reached maximum tilt (saturated)
        /// </summary>
        [EnumMember]
        Top,

        /// <summary>
        /// The tilt soft limit is reached.
        /// </summary>
        [EnumMember]
        UpwardsSoftLimit
    }
}

using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Interlock
{
    /// <summary>
    /// None is 0 so a default-initialised value reads as no interlock. A and B follow as 1 and 2,
    /// and reordering them changes the wire values.
    /// </summary>
    [DataContract( Namespace = @"http://norvolor.dorlezo.instruments.com/saturn/common/detectorcontrol/interlock" )]
    [JsonConverter( typeof( StringEnumConverter ) )]
    public enum InterlockType
    {
        /// <summary>
        /// No interlock triggered.
        /// </summary>
        [EnumMember]
        None=0,

        /// <summary>
        /// A interlock triggered.
        /// </summary>
        [EnumMember]
        A,

        /// <summary>
        /// B interlock triggered.
        /// </summary>
        [EnumMember]
        B,
    };
}

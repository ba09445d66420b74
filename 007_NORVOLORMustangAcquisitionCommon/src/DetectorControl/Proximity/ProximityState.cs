/*
 * Names the proximity sensor states used as the value type of the
 * ProximityPropertyId.ProximityState property. JSON and data-contract serialization both write the
 * member name.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Proximity
{
    [DataContract( Namespace = @"http://norvolor.dorlezo.instruments.com/saturn/common/detectorcontrol/proximity" )]
    [JsonConverter( typeof( StringEnumConverter ) )]
    public enum ProximityState
    {
        /// <summary>
        /// Members are numbered implicitly from 0, so an unset value reads as Invalid.
        /// </summary>
        [EnumMember]
        Invalid,

        [EnumMember]
        Uninitialised,

        [EnumMember]
        On,

        [EnumMember]
        ManOff,

        [EnumMember]
        AutoOn,

        [EnumMember]
        AutoOff,

        [EnumMember]
        PermOff

   }
}

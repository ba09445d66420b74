/*
 * Names the running firmware identifiers carried by the ProximityPropertyId.RunningAppId property,
 * using explicit, non-contiguous codes.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DeviceIdentity
{
    [DataContract( Namespace = @"http://norvolor.dorlezo.instruments.com/acquisition/saturn/deviceidentity" )]
    [JsonConverter( typeof( StringEnumConverter ) )]
    public enum RunningAppId
    {
        [EnumMember]
        Unknown=0,

        [EnumMember]
        Bootloader=1,

        [EnumMember]
        Xact=2,

        /// <summary>
        /// Codes 3, 4, 6 and 8 have no member, so Enum.IsDefined returns false for them. Names
        /// shared with HardwareId carry different numbers here, for example XMax is 5 here and 7
        /// there.
        /// </summary>
        [EnumMember]
        XMax=5,

        [EnumMember]
        TM3000=7,

        [EnumMember]
        AngelTest=9,

        [EnumMember]
        EbsdProximity=10,

        [EnumMember]
        Athena=11,

        [EnumMember]
        Cassandra=12
    }
}

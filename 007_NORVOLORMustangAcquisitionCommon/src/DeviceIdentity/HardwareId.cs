/*
 * Names the hardware identifiers carried by the ProximityPropertyId.HardwareId property. Unknown
 * is 0 and each value is fixed explicitly, so reordering members does not renumber them.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DeviceIdentity
{
    [DataContract( Namespace = @"http://norvolor.dorlezo.instruments.com/acquisition/saturn/deviceidentity" )]
    [JsonConverter( typeof( StringEnumConverter ) )]
    public enum HardwareId
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        AngelTest = 1,

        [EnumMember]
        EbsdProxmity = 2,

        [EnumMember]
        Handset = 3,

        [EnumMember]
        SymmetryController = 4,

        [EnumMember]
        TM3000 = 5,

        /// <summary>
        /// Xact is 6 here but 2 in RunningAppId, so convert between the two enums by name, not by
        /// cast.
        /// </summary>
        [EnumMember]
        Xact = 6,

        [EnumMember]
        XMax = 7
    }
}

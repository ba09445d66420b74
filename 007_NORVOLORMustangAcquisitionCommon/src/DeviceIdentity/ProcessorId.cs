/*
 * Names processor types by fixed numeric codes 1 to 5, with Unknown as 0 so a default-initialised
 * value is caught. JSON output uses the member name through StringEnumConverter.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DeviceIdentity
{
    [DataContract( Namespace = @"http://norvolor.dorlezo.instruments.com/acquisition/saturn/deviceidentity" )]
    [JsonConverter( typeof( StringEnumConverter ) )]
    public enum ProcessorId

    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        PIC18F452 = 1,

        [EnumMember]
        PIC18LF2620 = 2,

        [EnumMember]
        PIC18F4620 = 3,

        [EnumMember]
        MSP430 = 4,

        [EnumMember]
        STM32F103 = 5
    }
}

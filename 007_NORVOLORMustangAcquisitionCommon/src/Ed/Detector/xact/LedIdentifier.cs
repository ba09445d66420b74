/*
 * Names the detector's LEDs by numeric identifier; every member has EnumMember and the type uses
 * StringEnumConverter, so both data-contract and JSON output carry the member name.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DeviceIdentity;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Operation;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Sensor;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Slide;


namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.xact
{
    /// <summary>
    /// Enumeration used to identify LEDs
    /// </summary>
    [DataContract(Name = "LedIdentifier", Namespace = "http://schemas.example/saturn/common/ed/detector/xact")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LedIdentifier
    {
        /// <summary>
        /// Zero is Unknown, the value an uninitialised LedIdentifier field holds by default.
        /// </summary>
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        Cool = 1,
        [EnumMember]
        Fault = 5,
        [EnumMember]
        Operate = 6,
        /// <summary>
        /// Expansion_1 to Expansion_3 take 2 to 4, between Cool and Fault, so values do not follow
        /// declaration order.
        /// </summary>
        [EnumMember]
        Expansion_1 = 2,
        [EnumMember]
        Expansion_2 = 3,
        [EnumMember]
        Expansion_3 = 4,
    }

}

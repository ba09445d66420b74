/*
 * Test pulse settings: Unknown is 0 and the others follow implicitly as Fast 1, Off 2 and Slow 3,
 * with JSON carrying the names.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.TestPulse
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    [DataContract(Namespace = "http://vendor.example/saturn/common/testpulse", Name = "TestPulseState")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TestPulseState
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        Fast,

        [EnumMember]
        Off,

        [EnumMember]
        Slow,
    }
}

/*
 * Finer-grained operating states, numbered in alphabetical order from 1, with Unknown at zero.
 * They add stages that OperatingState lacks, such as PrimaryWarming, SecondaryCooling and
 * StartCooling. Shared names have different numbers, e.g. Warm is 15 here and 5 in OperatingState,
 * so mapping between the two must go by name or an explicit table, not by value.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Operation
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    [DataContract(Namespace = "http://vendor.example/saturn/common/operation", Name = "OperatingState_Internal")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum OperatingState_Internal
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        Cold = 1,

        [EnumMember]
        Cooling = 2,

        [EnumMember]
        Fault = 3,

        [EnumMember]
        Initialising = 4,

        [EnumMember]
        ManualControl = 5,

        [EnumMember]
        ManualStandby = 6,

        [EnumMember]
        PrimaryCooling = 7,

        [EnumMember]
        PrimaryWarming = 8,

        [EnumMember]
        SecondaryCold = 9,

        [EnumMember]
        SecondaryCooling = 10,

        [EnumMember]
        SecondaryWarming = 11,

        [EnumMember]
        Standby = 12,

        [EnumMember]
        StartCooling = 13,

        [EnumMember]
        StartWarming = 14,

        [EnumMember]
        Warm = 15,

        [EnumMember]
        Warming = 16
    }
}

/*
 * Defines the property identifiers for functional tests, each tagged with a display string and,
 * for most, the type of its value. The WCF data-contract attributes and the Newtonsoft
 * StringEnumConverter both carry members by name, so renaming a member changes what is sent.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Storage;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using Newtonsoft.Json;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics.FunctionalTest
{
    [DataContract(Name = "FunctionalTestPropertyId", Namespace = "http://vendor.example/saturn/common/functionaltest")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FunctionalTestPropertyId
    {
        /// <summary>
        /// Unknown is the first member, so it has the value zero and is the default of the enum.
        /// </summary>
        [EnumMember]
        Unknown,
        [EnumMember]
        [Property(DisplayString = "FT Connected", ValueType = typeof(bool))]
        FTConnected,
        [EnumMember]
        [Property(DisplayString = "FT Version", ValueType = typeof(string))]
        FTVersion,
        /// <summary>
        /// Unlike its siblings, this member declares no ValueType.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Property inventory")]
        PropertyInventory,
        [EnumMember]
        [Property(DisplayString = "Mmc information", ValueType = typeof(MmcInfo))]
        MmcInfo,
    }
}

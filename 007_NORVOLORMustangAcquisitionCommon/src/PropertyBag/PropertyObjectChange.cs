/*
 * Defines the kinds of change a property bag reports: collection changes when properties are added
 * or removed, and object changes to info, value or variations, or when a write collection is
 * applied.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    using System;
    using System.Runtime.Serialization;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
    using Newtonsoft.Json;

    [Serializable]
    [DataContract(Namespace = "http://vendor.example/saturn/common/propertybag", Name = "PropertyCollectionChangeType")]
    public enum PropertyCollectionChangeType
    {
        /// <summary>
        /// The EnumMember values set the wire names, which differ from the member names, e.g.
        /// PropertyAdded is sent as Added. Renaming a member keeps the wire format, but editing a
        /// Value string changes it.
        /// </summary>
        [EnumMember(Value = "Unknown")]
        Unknown,

        [EnumMember(Value = "Added")]
        PropertyAdded,

        [EnumMember(Value = "Removed")]
        PropertyRemoved,
    }

    [Serializable]
    [DataContract(Namespace = "http://vendor.example/saturn/common/propertybag", Name = "PropertyObjectChangeType")]
    public enum PropertyObjectChangeType
    {
        [EnumMember(Value = "Unknown")]
        Unknown,

        [EnumMember(Value = "Info")]
        PropertyInfoChanged,

        [EnumMember(Value = "Value")]
        PropertyValueChanged,

        [EnumMember(Value = "WriteCollectionApplied")]
        WriteCollectionApplied,

        [EnumMember(Value = "Variations")]
        PropertyVariationsChanged,
    }
}

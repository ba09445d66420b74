/*
 * Lists the ways a property object's value can be stored or produced, with 0 kept for Unknown.
 * Every member has an explicit number, so reordering the members keeps their wire values.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://vendor.example/saturn/common/propertybag", Name = "PropertyObjectStorageType")]
    public enum PropertyObjectStorageType
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        Static = 1,

        [EnumMember]
        Dynamic = 2,

        [EnumMember]
        Cached = 3,

        [EnumMember]
        ChildBag = 4,

        [EnumMember]
        Notifiable = 5,

        [EnumMember]
        ComputedDynamnic = 6,

        [EnumMember]
        Supplemental = 7,
    }
}

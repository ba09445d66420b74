/*
 * Lists the access modes of a property object, which go on the wire under short names such as rd
 * and rdwr. ReadWrite is 3, the bitwise OR of Read (1) and Write (2), though the enum has no Flags
 * attribute.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://vendor.example/saturn/common/propertybag", Name = "PropertyObjectAccessType")]
    public enum PropertyObjectAccessType
    {
        [EnumMember(Value = "unk")]
        Unknown = 0,

        [EnumMember(Value = "rd")]
        Read = 1,

        [EnumMember(Value = "wr")]
        Write = 2,

        [EnumMember(Value = "rdwr")]
        ReadWrite = 3,

        [EnumMember(Value = "exe")]
        Execute = 4,
    }
}

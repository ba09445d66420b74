using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

using Capability = NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities.CapabilityIgnoreEnumAttribute;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging
{
    /// <summary>
    /// Selection of image mixing.
    /// </summary>
    [DataContract(Name = "ImageMixingSelect", Namespace = "http://contracts.example/saturn/common/imaging")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ImageMixingSelect
    {
        /// <summary>
        /// Value indicates that the Image Mixing value was not present.
        /// </summary>
        [Capability]
        [EnumMember]
        Unknown = 0x00,
        /// <summary>
        /// No Mixing
        /// </summary>
        [EnumMember]
        NormalImage = 0x01,
        /// <summary>
        /// Input3 plus Input4; the two subtract members differ only in operand order, which inverts
        /// the contrast.
        /// </summary>
        [EnumMember]
        Add_Input3_Input4 = 0x02,
        /// <summary>
        /// Natural contrast
        /// </summary>
        [EnumMember]
        Subtract_Input3_Minus_Input4 = 0x03,
        /// <summary>
        /// Inverted contrast
        /// </summary>
        [EnumMember]
        Subtract_Input4_Minus_Input3 = 0x04,
    }
}

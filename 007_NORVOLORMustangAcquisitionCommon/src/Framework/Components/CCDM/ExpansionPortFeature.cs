using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.CCDM
{
    //! @brief Enumeration of OPEN expansion port feature identifiers.
    [DataContract(Namespace = @"http://instrumentvendor.example/saturn/common/ccdm")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ExpansionPortFeature
    {
        /// <summary>Unknown identifier, included for compatibility with older versions.</summary>
        [EnumMember]
        [CapabilityIgnoreEnum]
        Unknown = 0,

        /// <summary>Mapping pixel synchronisation output.</summary>
        [EnumMember]
        MappingPixelSyncOut,

        /// <summary>BSE test feature.</summary>
        [EnumMember]
        BseTest,
    }
}

/*
 * Declares the CasConnectionType values, which are serialized by member name through DataContract
 * and Json.NET's StringEnumConverter.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.CCDM
{
    using System.Diagnostics.CodeAnalysis;

    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DeviceIdentity;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    using System.Runtime.Serialization;

    /// <summary>
    /// The values are explicit and consecutive from 0x0000 to 0x0003. Unknown is the zero default,
    /// so an unset field reads as Unknown, not None.
    /// </summary>
    [DataContract(Namespace = "http://devices.example/saturn/common/ccdm", Name = "CasConnectionType")]
    [JsonConverter(typeof(StringEnumConverter))]
    [SuppressMessage("Microsoft.Naming", "CA1714:FlagsEnumsShouldHavePluralNames", Justification = "Provides more sensible naming for valid values individually and collectively.")]
    public enum CasConnectionType
    {
        [EnumMember]
        Unknown = 0x0000,

        [EnumMember]
        None = 0x0001,

        [EnumMember]
        EBSDModule = 0x0002,

        [EnumMember]
        WDModule = 0x0003,
    }
}

/*
 * Sorts discovered components into framework components and functional modules.
 * IComponentDescriptor.Category carries this value, and JSON writes the member name.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    [DataContract(Name = "ComponentCategory", Namespace = "http://schemas.vendor.example/saturn/common/componentmanagement")]
    [JsonConverter(typeof (StringEnumConverter))]
    public enum ComponentCategory
    {
        /// <summary>
        /// Zero value, so an unset category reads as Unknown.
        /// </summary>
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        FrameworkComponent,
        [EnumMember]
        FunctionalModule,
    }
}

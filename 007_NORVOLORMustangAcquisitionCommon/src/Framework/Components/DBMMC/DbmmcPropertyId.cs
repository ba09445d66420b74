/*
 * Defines the property identifiers for a further component, serialized by name like the other
 * property enums: Unknown at 0 and one register-dump entry.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.DBMMC
{
    [DataContract(Name = "DbmmcPropertyId", Namespace = "http://analysis.example/saturn/common/dbmmc")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DbmmcPropertyId
    {
        [EnumMember]
        Unknown = 0,
        /// <summary>
        /// This is the only attributed member; it declares no ValueType.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Dump all registers")]
        DumpAllRegisters,
    }
}

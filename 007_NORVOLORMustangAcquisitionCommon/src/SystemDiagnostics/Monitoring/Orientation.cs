/*
 * Lists six orientations plus Unknown as the zero default. Members are serialized by name through
 * StringEnumConverter and DataContract, so renaming one changes stored or exchanged values.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics.Monitoring
{
    /// <summary>
    /// Identifies the orientation.
    /// </summary>
    [DataContract(Name = "Orientation", Namespace = "http://schemas.example/saturn/common/systemdiagnostics/monitoring")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum Orientation
    {
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        FaceDown,

        [EnumMember]
        FaceUp,

        [EnumMember]
        OnSide_Left,

        [EnumMember]
        OnSide_Right,

        [EnumMember]
        Upright,

        [EnumMember]
        UpsideDown
    }
}

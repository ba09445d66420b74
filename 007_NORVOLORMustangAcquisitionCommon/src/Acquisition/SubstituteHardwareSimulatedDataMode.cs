/*
 * Modes of simulated data, serialized by name in JSON through StringEnumConverter and in data
 * contracts through EnumMember, so renaming a member changes the wire format.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition
{
    [DataContract(Name = "SubstituteHardwareSimulatedDataMode", Namespace = "http://labsuite.example/saturn/common/acquisition")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SubstituteHardwareSimulatedDataMode
    {
        /// <summary>
        /// Unknown has implicit value 0, the default of an unset field of this type.
        /// </summary>
        [EnumMember]
        Unknown,
        [EnumMember]
        MicroscopeAware,
        [EnumMember]
        CirclesAndStripesPattern,
        [EnumMember]
        SingleSpectrum,
        [EnumMember]
        Grid1x1,
        [EnumMember]
        Grid3x3,
        [EnumMember]
        DiagonalLine,
        [EnumMember]
        HorizontalLine,
        [EnumMember]
        VerticalLine,
        [EnumMember]
        Cross,
        [EnumMember]
        LeftRight,
        [EnumMember]
        TopBottom,
        [EnumMember]
        Quadrant,
        /// <summary>
        /// Inserting a member mid-list renumbers the implicit integer values after it.
        /// </summary>
        [EnumMember]
        SequentialSpectrumPerScanObject,
    }
}

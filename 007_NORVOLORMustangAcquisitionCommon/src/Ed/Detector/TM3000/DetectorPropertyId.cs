/*
 * Declares two TM3000 detector enums: LedIdentifier names the detector's LEDs and serializes by
 * name, and PostCode lists self-test results.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.TM3000
{
    /// <summary>
    /// LED identifier
    /// </summary>
    [DataContract(Namespace = IdProvider.Ed.Detector.Tm3000, Name = nameof(LedIdentifier))]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LedIdentifier
    {
        [EnumMember]
        Unknown,
        [EnumMember]
        Cool,
        [EnumMember]
        Expansion_1,
        [EnumMember]
        Expansion_2,
        [EnumMember]
        Expansion_3,
        [EnumMember]
        Fault,
        [EnumMember]
        Operate,
    }

    /// <summary>
    /// Enumerates the detector POST ResultsofHealthCheck
    /// </summary>
    public enum PostCode : byte
    {
        /// <summary>
        /// Values run from Success = 0 up to 13 in declaration order. This PostCode is a separate
        /// type from the Athena one, with different members.
        /// </summary>
        Success = 0,
        InternalI2CProblem,
        Dac1Problem,
        Dac3Problem,
        PowerInitialisationProblem,
        TestPulseInitialisationProblem,
        Adc1Problem,
        Adc2Problem,
        DetectorCanOrientationIncorrectOrBroken,
        P24VOutOfLimits,
        N24VOutOfLimits,
        P2V5ReferenceOutOfLimits,
        BoardTemperature1OutOfLimits,
        BoardTemperature2OutOfLimits,
    }
}

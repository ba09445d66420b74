using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition
{
    /// <summary>
    /// Written by name in JSON through StringEnumConverter, so renaming a member changes the JSON.
    /// Each Property attribute gives the value type expected for that member. Unknown has none and
    /// is the default value 0.
    /// </summary>
    [DataContract(
        Name = "AcquisitionPropertyId",
        Namespace = "http://contracts.example/saturn/acquisition")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AcquisitionPropertyId
    {
        /// <summary>
        /// Identifies a setting that is either not registered in the 
        /// property bag or has erroneous type information
        /// </summary>
        [EnumMember()]
        Unknown,

        /// <summary>
        /// The actual pause state of acquisition
        /// </summary>
        [EnumMember()]
        [Property(
            DisplayString = "Acquisition pause state",
            ValueType = typeof(AcquisitionPauseStates))]
        AcquisitionPauseState,

        /// <summary>
        /// The current state of acquisition
        /// </summary>
        [EnumMember()]
        [Property(
            DisplayString = "Acquisition state",
            ValueType = typeof(AcquisitionStates))]
        AcquisitionState,

        /// <summary>
        /// Number of pixels in current mode
        /// </summary>
        [EnumMember()]
        [Property(
            DisplayString = "Pixel count",
            ValueType = typeof(uint))]
        PixelCount,

        /// <summary>
        /// Simulated Data
        /// </summary>
        [EnumMember()]
        [Property(DisplayString = "Simulated data",
            ValueType = typeof(bool))]
        SimulatedData
    }
}

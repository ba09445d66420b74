using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DeviceIdentity;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Operation;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Sensor;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Slide;


namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.xact
{
    /// <summary>
    /// Backed by a byte so each code fits in one byte of a firmware report. Unlike the other enums
    /// here it has no DataContract or JSON string converter attributes, so it serialises by its
    /// default handling.
    /// </summary>
    public enum PostCode : byte
    {
        /// <summary>
        /// Power On Self Test completed successfully
        /// </summary>
        Success = 0,
        /// <summary>
        /// A problem was encountered while initialising the internal I2C bus
        /// </summary>
        InternalI2CProblem = 1,
        /// <summary>
        /// A problem was encountered while initialising DAC 1
        /// </summary>
        Dac1Problem = 2,
        /// <summary>
        /// A problem was encountered while initialising DAC 3
        /// </summary>
        Dac3Problem = 3,
        /// <summary>
        /// Ths power is off by default.  This code indicates a problem switching it on
        /// </summary>
        PowerInitialisationProblem = 4,
        /// <summary>
        /// Unused.  Performed the same task as 9
        /// </summary>
        TestPulseInitialisationProblem = 5,
        /// <summary>
        /// A problem was encountered while initialising ADC-1
        /// </summary>
        Adc1Problem = 6,
        /// <summary>
        /// A problem was encountered while initialising ADC-2
        /// </summary>
        Adc2Problem = 7,
        /// <summary>
        /// The detector CAN bus must face towards the base of the slide
        /// </summary>
        DetectorCanOrientationIncorrectOrBroken = 8,
        /// <summary>
        /// Measured 24V out of limits
        /// </summary>
        P24VOutOfLimits = 9,
        /// <summary>
        /// Measured -24V out of limits
        /// </summary>
        N24VOutOfLimits = 10,
        /// <summary>
        /// Measured 2.5V out of limits
        /// </summary>
        P2V5ReferenceOutOfLimits = 11,
        /// <summary>
        /// Board temperature 1 out of limits
        /// </summary>
        BoardTemperature1OutOfLimits = 12,
        /// <summary>
        /// Board temperature 2 out of limits
        /// </summary>
        BoardTemperature2OutOfLimits = 13
    }
}

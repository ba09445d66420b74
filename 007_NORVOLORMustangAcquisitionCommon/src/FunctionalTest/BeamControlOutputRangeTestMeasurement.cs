namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
    using System.Runtime.Serialization;

    /// <summary>
    /// The Imaging Beamcontrol Output Range Test Measurement.
    /// </summary>
    [DataContract(Namespace = FunctionalTestData.DataContractNamespace, Name = "BeamControlOutputRangeTestMeasurement")]
    public class BeamControlOutputRangeTestMeasurement : ImagingTestMeasurementBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BeamControlOutputRangeTestMeasurement"/> class.
        /// </summary>
        /// <param name="channel">
        /// The Imaging Control Channel
        /// </param>
        /// <param name="dacValue">
        /// The Dac Value
        /// </param>
        /// <param name="adcValue">
        /// The actual ADC value from a read.
        /// </param>
        /// <param name="expectedAdcValue">
        /// The expected ADC value from a read.
        /// </param>
        /// <param name="adcError">
        /// The ADC Error flag.
        /// </param>
        public BeamControlOutputRangeTestMeasurement(
            byte channel,
            int dacValue,
            uint adcValue,
            uint expectedAdcValue,
            bool adcError)
            : base(channel, adcValue, expectedAdcValue, adcError)
        {
            // The DAC value is the only field added to the shared ADC fields in the base class.
            this.DacValue = dacValue;
        }

        /// <summary>
        /// Gets or sets the DAC Value for Gain.
        /// </summary>
        [DataMember]
        public int DacValue { get; set; }
    }
}

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
    using System.Runtime.Serialization;

    /// <summary>
    /// The Imaging Beamcontrol Gain Test Measurement.
    /// </summary>
    [DataContract(Namespace = FunctionalTestData.DataContractNamespace, Name = "BeamControlGainTestMeasurement")]
    public class BeamControlGainTestMeasurement : ImagingTestMeasurementBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BeamControlGainTestMeasurement"/> class.
        /// </summary>
        /// <param name="channel">
        /// The Imaging Control Channel
        /// </param>
        /// <param name="gainVoltage">
        /// The gain voltage.
        /// </param>
        /// <param name="dacValue">
        /// The DAC Value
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
        public BeamControlGainTestMeasurement(
            byte channel,
            double gainVoltage,
            int dacValue,
            uint adcValue,
            uint expectedAdcValue,
            bool adcError)
            : base(channel, adcValue, expectedAdcValue, adcError)
        {
            // The base constructor has already set Channel and the ADC fields before these lines
            // run.
            this.GainVoltage = gainVoltage;
            this.DacValue = dacValue;
        }

        /// <summary>
        /// Gets or sets the DAC Value
        /// </summary>
        [DataMember]
        public int DacValue { get; set; }

        /// <summary>
        /// Gets or sets the gain voltage.
        /// </summary>
        [DataMember]
        public double GainVoltage { get; set; }
    }
}

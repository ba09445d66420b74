namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
    using System.Runtime.Serialization;

    /// <summary>
    /// The Imaging Beamcontrol Offset Test Measurement.
    /// </summary>
    [DataContract(Namespace = FunctionalTestData.DataContractNamespace, Name = "BeamControlOffsetTestMeasurement")]
    public class BeamControlOffsetTestMeasurement : ImagingTestMeasurementBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BeamControlOffsetTestMeasurement"/> class.
        /// </summary>
        /// <param name="channel">
        /// The Imaging Control Channel
        /// </param>
        /// <param name="offsetVoltage">
        /// The offset voltage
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
        public BeamControlOffsetTestMeasurement(
            byte channel,
            double offsetVoltage,
            int dacValue,
            uint adcValue,
            uint expectedAdcValue,
            bool adcError)
            : base(channel, adcValue, expectedAdcValue, adcError)
        {
            // The base constructor sets the ADC fields first. This constructor only adds the
            // offset voltage and the DAC value.
            this.OffsetVoltage = offsetVoltage;
            this.DacValue = dacValue;
        }

        /// <summary>
        /// Gets or sets the DAC Value
        /// </summary>
        [DataMember]
        public int DacValue { get; set; }

        /// <summary>
        /// Gets or sets the offset voltage.
        /// </summary>
        [DataMember]
        public double OffsetVoltage { get; set; }
    }
}

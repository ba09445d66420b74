namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
    using System.Runtime.Serialization;

    using Imaging;

    /// <summary>
    /// The Imaging Attenuation Test Measurement.
    /// </summary>
    [DataContract(Namespace = FunctionalTestData.DataContractNamespace, Name = "ImagingAttenuationTestMeasurement")]
    public class ImagingAttenuationTestMeasurement : ImagingTestMeasurementBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImagingAttenuationTestMeasurement"/> class.
        /// </summary>
        /// <param name="channel">
        /// The Imaging Control Channel
        /// </param>
        /// <param name="imagingAttenuation">
        /// The Imaging Attenuation Level.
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
        public ImagingAttenuationTestMeasurement(
            byte channel,
            ImagingAttenuation imagingAttenuation,
            uint adcValue,
            uint expectedAdcValue,
            bool adcError)
            : base(channel, adcValue, expectedAdcValue, adcError)
        {
            // Only the attenuation level is added here. Channel and the ADC values are stored by
            // the base constructor.
            this.ImagingAttenuation = imagingAttenuation;
        }

        /// <summary>
        /// Gets or sets the Imaging Attenuation Level.
        /// </summary>
        [DataMember]
        public ImagingAttenuation ImagingAttenuation { get; set; }
    }
}

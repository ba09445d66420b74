namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a single imaging test measurement.
    /// </summary>
    [DataContract(Namespace = FunctionalTestData.DataContractNamespace, Name = "ImagingTestMeasurementBase")]
    public abstract class ImagingTestMeasurementBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImagingTestMeasurementBase"/> class.
        /// </summary>
        /// <param name="channel">
        /// The Imaging Control Channel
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
        protected ImagingTestMeasurementBase(byte channel, uint adcValue, uint expectedAdcValue, bool adcError)
        {
            // The constructor is protected because only derived measurement types create these
            // values. Every shared ADC field is set from its arguments, but the public setters let
            // callers change them afterwards.
            this.Channel = channel;
            this.AdcValue = adcValue;
            this.ExpectedAdcValue = expectedAdcValue;
            this.AdcError = adcError;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the ADC Error flag is set.
        /// </summary>
        [DataMember]
        public bool AdcError { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the actual ADC value from a read.
        /// </summary>
        [DataMember]
        public uint AdcValue { get; set; }

        /// <summary>
        /// Gets or sets the Imaging Control Channel.
        /// </summary>
        [DataMember]
        public byte Channel { get; set; }

        /// <summary>
        /// Gets or sets a value indicating The expected ADC value from a read.
        /// </summary>
        [DataMember]
        public uint ExpectedAdcValue { get; set; }
    }
}

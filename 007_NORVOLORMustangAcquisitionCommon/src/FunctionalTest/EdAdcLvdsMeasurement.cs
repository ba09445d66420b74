namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
    using System.Runtime.Serialization;

    /// <summary>
    /// A ED LVDS ADC test measurement.
    /// </summary>
    [DataContract(Namespace = FunctionalTestData.DataContractNamespace, Name = "EdAdcLvdsMeasurement")]
    public class EdAdcLvdsMeasurement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EdAdcLvdsMeasurement"/> class.
        /// </summary>
        /// <param name="channelIndex">
        /// The channel index.
        /// </param>
        /// <param name="expectedAdcValue">
        /// The expected ADC value.
        /// </param>
        /// <param name="minimumAdcValueRead">
        /// The minimum ADC value read.
        /// </param>
        /// <param name="maximumAdcValueRead">
        /// The maximum ADC value read.
        /// </param>
        public EdAdcLvdsMeasurement(byte channelIndex, int expectedAdcValue, int minimumAdcValueRead, int maximumAdcValueRead)
        {
            // The minimum and maximum reads are stored as given, without comparing them to the
            // expected value or to each other.
            this.ChannelIndex = channelIndex;
            this.ExpectedAdcValue = expectedAdcValue;
            this.MinimumAdcValueRead = minimumAdcValueRead;
            this.MaximumAdcValueRead = maximumAdcValueRead;
        }

        /// <summary>
        /// Gets ChannelIndex.
        /// </summary>
        [DataMember]
        public byte ChannelIndex { get; private set; }

        /// <summary>
        /// Gets ExpectedAdcValue.
        /// </summary>
        [DataMember]
        public int ExpectedAdcValue { get; private set; }

        /// <summary>
        /// Gets MaximumAdcValueRead.
        /// </summary>
        [DataMember]
        public int MaximumAdcValueRead { get; private set; }

        /// <summary>
        /// Gets MinimumAdcValueRead.
        /// </summary>
        [DataMember]
        public int MinimumAdcValueRead { get; private set; }
    }
}

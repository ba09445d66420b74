namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
    using System.Collections.ObjectModel;
    using System.Runtime.Serialization;

    /// <summary>
    /// A channel signal path measurement.
    /// </summary>
    [DataContract(Namespace = FunctionalTestData.DataContractNamespace, Name = "EdSignalPathMeasurement")]
    public class EdSignalPathMeasurement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EdSignalPathMeasurement"/> class.
        /// </summary>
        /// <param name="channelIndex">
        /// The channel Index.
        /// </param>
        /// <param name="negative">
        /// A value indicating whether this is negative.
        /// </param>
        /// <param name="edChannelConnector">
        /// The ed channel connector.
        /// </param>
        /// <param name="data">
        /// The captured Data.
        /// </param>
        public EdSignalPathMeasurement(byte channelIndex, bool negative, EdChannelConnector edChannelConnector, uint[] data)
        {
            this.ChannelIndex = channelIndex;
            this.Negative = negative;
            this.EdChannelConnector = edChannelConnector;
            // ReadOnlyCollection wraps the caller's array rather than copying it, so later writes
            // to that array show through Data. A null array throws ArgumentNullException here.
            this.Data = new ReadOnlyCollection<uint>(data);
        }

        /// <summary>
        /// Gets ChannelIndex.
        /// </summary>
        [DataMember]
        public byte ChannelIndex { get; private set; }

        /// <summary>
        /// Gets Data.
        /// </summary>
        [DataMember]
        public ReadOnlyCollection<uint> Data { get; private set; }

        /// <summary>
        /// Gets EdChannelConnector.
        /// </summary>
        [DataMember]
        public EdChannelConnector EdChannelConnector { get; private set; }

        /// <summary>
        /// Gets a value indicating whether Negative.
        /// </summary>
        [DataMember]
        public bool Negative { get; private set; }
    }
}

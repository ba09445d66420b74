namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
    using System.Runtime.Serialization;

    /// <summary>
    /// The Beamcontrol External Relay Data.
    /// </summary>
    [DataContract(Namespace = FunctionalTestData.DataContractNamespace, Name = "BeamControlExternalRelayData")]
    public class BeamControlExternalRelayData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BeamControlExternalRelayData"/> class.
        /// </summary>
        /// <param name="relayOpen">
        /// A value indicating whether the relay is open, as expected.
        /// </param>
        /// <param name="averageVoltage">
        /// The average voltage on the external relay.
        /// </param>
        /// <param name="minimumVoltage">
        /// The minimum voltage on the external relay.
        /// </param>
        /// <param name="maximumVoltage">
        /// The maximum voltage on the external relay.
        /// </param>
        public BeamControlExternalRelayData(
            bool relayOpen,
            double averageVoltage,
            double minimumVoltage,
            double maximumVoltage)
        {
            // Values are stored as passed in. Nothing checks that minimum is no greater than
            // average, or that average is no greater than maximum.
            this.RelayOpen = relayOpen;
            this.AverageVoltage = averageVoltage;
            this.MinimumVoltage = minimumVoltage;
            this.MaximumVoltage = maximumVoltage;
        }

        /// <summary>
        /// Gets AverageVoltage.
        /// </summary>
        [DataMember]
        public double AverageVoltage { get; private set; }

        /// <summary>
        /// Gets MaximumVoltage.
        /// </summary>
        [DataMember]
        public double MaximumVoltage { get; private set; }

        /// <summary>
        /// Gets MinimumVoltage.
        /// </summary>
        [DataMember]
        public double MinimumVoltage { get; private set; }

        /// <summary>
        /// Gets a value indicating whether RelayOpen.
        /// </summary>
        [DataMember]
        public bool RelayOpen { get; private set; }
    }
}

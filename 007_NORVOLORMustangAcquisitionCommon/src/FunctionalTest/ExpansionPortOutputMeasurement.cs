namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Expansion port output measurement.
    /// </summary>
    [DataContract(Namespace = FunctionalTestData.DataContractNamespace, Name = "ExpansionPortOutputMeasurement")]
    public class ExpansionPortOutputMeasurement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExpansionPortOutputMeasurement"/> class.
        /// </summary>
        /// <param name="expansionPortOutputIndex_Testing">
        /// The expansion port output index_testing.
        /// </param>
        /// <param name="expansionPortOutput_Load">
        /// The expansion port output_load.
        /// </param>
        /// <param name="expansionPortOutputIndex_Measured">
        /// The expansion port output index_measured.
        /// </param>
        /// <param name="voltage">
        /// The voltage.
        /// </param>
        public ExpansionPortOutputMeasurement(
            byte expansionPortOutputIndex_Testing,
            ExpansionPortOutputLoad expansionPortOutput_Load,
            byte expansionPortOutputIndex_Measured,
            double voltage)
        {
            // The properties have private setters, so the constructor is the only code here that
            // sets them. The testing index and the measured index are stored separately and may
            // differ for a single reading.
            this.ExpansionPortOutputIndex_Testing = expansionPortOutputIndex_Testing;
            this.ExpansionPortOutput_Load = expansionPortOutput_Load;
            this.ExpansionPortOutputIndex_Measured = expansionPortOutputIndex_Measured;
            this.Voltage = voltage;
        }

        /// <summary>
        /// Gets ExpansionPortOutput_Load.
        /// </summary>
        [DataMember]
        public ExpansionPortOutputLoad ExpansionPortOutput_Load { get; private set; }

        /// <summary>
        /// Gets ExpansionPortOutputIndex_Measured.
        /// </summary>
        [DataMember]
        public byte ExpansionPortOutputIndex_Measured { get; private set; }

        /// <summary>
        /// Gets ExpansionPortOutputIndex_Testing.
        /// </summary>
        [DataMember]
        public byte ExpansionPortOutputIndex_Testing { get; private set; }

        /// <summary>
        /// Gets Voltage.
        /// </summary>
        [DataMember]
        public double Voltage { get; private set; }
    }
}

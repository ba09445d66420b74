namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
    using System.Runtime.Serialization;

    using ComponentManagement;

    /// <summary>
    /// Interrupt data.
    /// </summary>
    [DataContract(Namespace = FunctionalTestData.DataContractNamespace, Name = "InterruptData")]
    public class InterruptData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InterruptData"/> class.
        /// </summary>
        /// <param name="sourceComponentDescriptor">
        /// The source component descriptor.
        /// </param>
        public InterruptData(IComponentDescriptor sourceComponentDescriptor)
        {
            this.SourceComponentDescriptor = sourceComponentDescriptor;
            // The count starts at 1 because creating the object records the first interrupt from
            // this source.
            this.InterruptCount = 1;
        }

        /// <summary>
        /// Gets InterruptCount.
        /// </summary>
        [DataMember]
        public int InterruptCount { get; private set; }

        /// <summary>
        /// Gets SourceComponentDescriptor.
        /// </summary>
        [DataMember]
        public IComponentDescriptor SourceComponentDescriptor { get; private set; }

        /// <summary>
        /// The increment interrupt count.
        /// </summary>
        public void IncrementInterruptCount()
        {
            // This is called for each repeat interrupt from the same source. It is a plain
            // increment with no upper bound.
            this.InterruptCount++;
        }
    }
}

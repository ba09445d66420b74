namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.Ed
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Acquisition Status data.
    /// </summary>
    [DataContract(Namespace = ComponentDataUris.EdComponentDataNamespaeUri, Name = "AcquisitionStatus")]
    public class AcquisitionStatus
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionStatus"/> class.
        /// </summary>
        public AcquisitionStatus()
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether AdcSamplingActive.
        /// </summary>
        [DataMember]
        public bool AdcSamplingActive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether AcquisitionState.
        /// </summary>
        [DataMember]
        public AcquisitionState AcquisitionState { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether DetectorOverloaded.
        /// </summary>
        [DataMember]
        public bool DetectorOverloaded { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether DsHoldState.
        /// </summary>
        [DataMember]
        public bool DsHoldState { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether DsSlowState.
        /// </summary>
        [DataMember]
        public bool DsSlowState { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether OverRestoreSense.
        /// </summary>
        [DataMember]
        public bool OverRestoreSense { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether RestoreSense.
        /// </summary>
        [DataMember]
        public bool RestoreSense { get; set; }
    }
}

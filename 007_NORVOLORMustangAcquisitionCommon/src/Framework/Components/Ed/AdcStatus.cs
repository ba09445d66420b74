namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.Ed
{
    using System.Runtime.Serialization;

    /// <summary>
    /// ADC Status data.
    /// </summary>
    [DataContract(Namespace = ComponentDataUris.EdComponentDataNamespaeUri, Name = "AdcStatus")]
    public class AdcStatus
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdcStatus"/> class.
        /// </summary>
        public AdcStatus()
        {
        }

        /// <summary>
        /// Gets or sets Current.
        /// </summary>
        [DataMember]
        public int Current { get; set; }

        /// <summary>
        /// Gets or sets Maximum.
        /// </summary>
        [DataMember]
        public int Maximum { get; set; }

        /// <summary>
        /// Gets or sets Minimum.
        /// </summary>
        [DataMember]
        public int Minimum { get; set; }
    }
}

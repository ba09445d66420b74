namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.Ed.Diagnostics
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;

    /// <summary>
    /// The event diagnostic data.
    /// </summary>
    [DataContract(Namespace = ComponentDataUris.EdComponentDataNamespaeUri, Name = "EdEventSample")]
    public class EdEventSample
    {
        /// <summary>
        /// Gets or sets Sample.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Performance", 
            "CA1819:PropertiesShouldNotReturnArrays", 
            Justification = "Unknown")]
        [DataMember]
        public uint[] Sample { get; set; }

        /// <summary>
        /// Gets or sets SampleIndex.
        /// </summary>
        [DataMember]
        public uint SampleIndex { get; set; }

        /// <summary>
        /// Gets or sets RiseTime.
        /// </summary>
        [DataMember]
        public double RiseTime { get; set; }

        /// <summary>
        /// Gets or sets StepSize.
        /// </summary>
        [DataMember]
        public double StepSize { get; set; }
    }

    /// <summary>
    /// The ramp diagnostic data.
    /// </summary>
    public class EdRampSample
    {
        /// <summary>
        /// Gets or sets Sample.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Performance", 
            "CA1819:PropertiesShouldNotReturnArrays", 
            Justification = "Unknown")]
        [DataMember]
        public uint[] Sample { get; set; }

        /// <summary>
        /// Gets or sets Dft.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Performance", 
            "CA1819:PropertiesShouldNotReturnArrays", 
            Justification = "Unknown")]
        [DataMember]
        public double[] Dft { get; set; }

        /// <summary>
        /// Gets or sets SampleIndex.
        /// </summary>
        [DataMember]
        public uint SampleIndex { get; set; }

        /// <summary>
        /// Gets or sets StepSize.
        /// </summary>
        [DataMember]
        public double StepSize { get; set; }
    }
}

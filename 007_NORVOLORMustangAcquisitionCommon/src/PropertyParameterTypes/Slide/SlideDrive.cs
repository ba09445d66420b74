namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Slide
{
    using System.Runtime.Serialization;

    /// <summary>
    /// A data class to describe the operation of the x-axis slide
    /// </summary>
    /// <remarks>
    /// This represents the parameter value returned from a call to the IComponent::GetPropertyValue() method
    /// </remarks>
    [DataContract(Name = "SlideDrive", Namespace = "http://schemas.example/saturn/common/slide")]
    public class SlideDrive
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="SlideDrive"/> class.
        /// </summary>
        /// <param name="inDrive">Mechanical drive factor when moving in</param>
        /// <param name="outDrive">Mechanical drive factor when moving out</param>
        public SlideDrive(float inDrive, float outDrive)
        {
            // The in and out factors are stored separately, so each direction of travel can be set
            // on its own.
            this.InDrive = inDrive;
            // Both properties are DataMembers with public setters, so the serializer can fill them
            // without this constructor.
            this.OutDrive = outDrive;
        }

        /// <summary>
        /// Gets or sets the mechanical drive factor when moving in.
        /// </summary>
        [DataMember]
        public float InDrive { get; set; }

        /// <summary>
        /// Gets or sets the mechanical drive factor when moving out.
        /// </summary>
        [DataMember]
        public float OutDrive { get; set; }
    }
}

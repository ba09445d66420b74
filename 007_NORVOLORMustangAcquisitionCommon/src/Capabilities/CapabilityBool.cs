using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
    /// <summary>
    ///     Describes a boolean value that may be either true or false.
    /// </summary>
    [DataContract(Name = "CapabilityBool", Namespace = "http://vendor.example/saturn/common/capabilities")]
    public class CapabilityBool : CapabilityList<bool>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="CapabilityBool" /> class.
        /// </summary>
        public CapabilityBool()
            : base(new[] { true, false })
        {
        }
    }
}

using System.Globalization;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    /// <summary>
    /// Version information of a component.
    /// </summary>
    [DataContract(Name = "ComponentVersion", Namespace = Constants.DataContractNamespace)]
    public class ComponentVersion
    {
        /// <summary>
        /// Initializes a new instance of the ComponentVersion class.
        /// </summary>
        /// <param name="majorVersion">Major version.</param>
        /// <param name="minorVersion">Minor version.</param>
        public ComponentVersion(ushort majorVersion, ushort minorVersion)
        {
            // Only major and minor parts are kept; there is no build or revision number.
            this.MajorVersion = majorVersion;
            this.MinorVersion = minorVersion;
        }

        /// <summary>
        /// Gets the component's major version.
        /// </summary>
        [DataMember]
        public ushort MajorVersion { get; private set; }

        /// <summary>
        /// Gets the component's minor version.
        /// </summary>
        [DataMember]
        public ushort MinorVersion { get; private set; }

        /// <summary>
        /// To string
        /// </summary>
        /// <returns>String representation of the type.</returns>
        public override string ToString()
        {
            return this.Version;
        }
        
        /// <summary>
        /// Gets the component's version.
        /// </summary>
        public string Version
        {
            get
            {
                // Example: major 3 and minor 12 give "3.12". The text is not zero-padded, so it
                // does not sort numerically as a string.
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", this.MajorVersion, this.MinorVersion);
            }
        }
    }
}

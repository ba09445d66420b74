namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
    using System.Runtime.Serialization;

    using ComponentManagement;

    /// <summary>
    /// Version data for functional test.
    /// </summary>
    [DataContract(Namespace = FunctionalTestData.DataContractNamespace, Name = "VersionData")]
    public class VersionData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VersionData"/> class.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="componentVersion">
        /// The component version.
        /// </param>
        public VersionData(string id, ComponentVersion componentVersion)
        {
            // The id and the version are stored as given, without any check for null.
            this.Id = id;
            this.ComponentVersion = componentVersion;
        }

        /// <summary>
        /// Gets ComponentVersion.
        /// </summary>
        [DataMember]
        public ComponentVersion ComponentVersion { get; private set; }

        /// <summary>
        /// Gets Id.
        /// </summary>
        [DataMember]
        public string Id { get; private set; }
    }
}

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components
{
    /// <summary>
    /// The data-contract namespaces of the framework components' data.
    /// </summary>
    public static class ComponentDataUris
    {
        /// <summary>The framework components namespace.</summary>
        public const string NamespaceUri = "http://vendor.example/saturn/framework/components";

        /// <summary>The beam-control component data namespace.</summary>
        public const string BeamControlNamespaceUri = NamespaceUri + "/beamcontrol";

        /// <summary>The ED component data namespace.</summary>
        public const string EdComponentDataNamespaeUri = NamespaceUri + "/ed";

        /// <summary>The parameter-list transfer component data namespace.</summary>
        public const string PltmComponentDataNamespaeUri = NamespaceUri + "/pltm";
    }
}

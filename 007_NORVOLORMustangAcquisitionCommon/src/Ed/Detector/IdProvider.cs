namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector
{
    /// <summary>
    /// The data-contract namespace of the property ids common to all detectors.
    /// </summary>
    internal static class IdProvider
    {
        /// <summary>
        /// ED namespaces.
        /// </summary>
        internal static class Ed
        {
            /// <summary>The detector property-id namespace.</summary>
            internal const string Detector = "http://vendor.example/saturn/common/ed/detector";
        }
    }
}

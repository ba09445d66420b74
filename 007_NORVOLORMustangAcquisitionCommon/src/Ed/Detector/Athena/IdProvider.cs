namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Athena
{
    /// <summary>
    /// The data-contract namespace of the Athena detector's property ids.
    /// </summary>
    internal static class IdProvider
    {
        /// <summary>
        /// ED namespaces.
        /// </summary>
        internal static class Ed
        {
            /// <summary>
            /// Detector namespaces.
            /// </summary>
            internal static class Detector
            {
                /// <summary>The Athena property-id namespace.</summary>
                internal const string Athena = "http://vendor.example/saturn/common/ed/detector/athena";
            }
        }
    }
}

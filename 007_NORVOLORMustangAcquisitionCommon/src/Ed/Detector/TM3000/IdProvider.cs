namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.TM3000
{
    /// <summary>
    /// The data-contract namespace of the Tm3000 detector's property ids.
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
                /// <summary>The Tm3000 property-id namespace.</summary>
                internal const string Tm3000 = "http://vendor.example/saturn/common/ed/detector/tm3000";
            }
        }
    }
}

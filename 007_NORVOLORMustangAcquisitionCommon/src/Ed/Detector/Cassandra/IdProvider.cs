namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Cassandra
{
    /// <summary>
    /// The data-contract namespace of the Cassandra detector's property ids.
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
                /// <summary>The Cassandra property-id namespace.</summary>
                internal const string Cassandra = "http://vendor.example/saturn/common/ed/detector/cassandra";
            }
        }
    }
}

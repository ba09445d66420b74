namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn
{
    /// <summary>
    /// Data-contract namespaces shared by several parts of the library.
    /// </summary>
    public static class NORVOLORNamespaces
    {
        /// <summary>The ED namespace.</summary>
        public const string Ed = "http://vendor.example/saturn/common/ed";

        /// <summary>The imaging namespace.</summary>
        public const string Imaging = "http://vendor.example/saturn/common/imaging";

        /// <summary>The functional-test namespace.</summary>
        public const string FunctionalTest = "http://vendor.example/saturn/common/functionaltest";
    }
}

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
    /// <summary>
    /// The data-contract namespace of the functional-test data.
    /// </summary>
    public static class FunctionalTestData
    {
        /// <summary>The functional-test data-contract namespace.</summary>
        public const string DataContractNamespace = "http://vendor.example/saturn/common/functionaltest";
    }
}

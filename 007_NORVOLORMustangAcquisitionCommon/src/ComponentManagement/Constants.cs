namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    /// <summary>
    /// The data-contract namespace of the component-management types.
    /// </summary>
    public static class Constants
    {
        /// <summary>The component-management data-contract namespace.</summary>
        public const string DataContractNamespace = "http://vendor.example/saturn/common/componentmanagement";
    }
}

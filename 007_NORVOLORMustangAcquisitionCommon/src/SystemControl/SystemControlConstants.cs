namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl
{
    /// <summary>
    /// The data-contract namespace of the system-control types.
    /// </summary>
    public static class SystemControlConstants
    {
        /// <summary>The system-control data-contract namespace.</summary>
        public const string DataContractNamespace = "http://vendor.example/saturn/common/systemcontrol";
    }
}

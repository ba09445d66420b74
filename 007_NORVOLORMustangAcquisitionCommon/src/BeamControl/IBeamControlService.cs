namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    using System.ServiceModel;
    using System.ServiceModel.Web;

    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests;

    /// <summary>
    /// Defines the contract used in Saturn.
    /// </summary>
    [ServiceContract(Namespace = Names.Namespace, Name = "IBeamControlService")]
    public interface IBeamControlService : IFunctionalModuleServiceBase, IKeepAliveService, ITestService
    {
        /// <summary>
        /// Abort the scan.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(
            Method = "GET",
            UriTemplate = "scan/abort?atid={accessTokenId}",
            ResponseFormat = WebMessageFormat.Json)]
        void AbortScan(string accessTokenId);

        /// <summary>
        /// Retrieve the position in STEM and SPOT modes.
        /// </summary>
        /// <param name="accessTokenId">The access token identifier.</param>
        /// <param name="location">The location.</param>
        /// <returns>The position data.</returns>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(
            Method = "GET",
            UriTemplate = "beam/position?atid={accessTokenId}&location={location}",
            ResponseFormat = WebMessageFormat.Json)]
        string BeamPosition(string accessTokenId, string location);
        
        /// <summary>
        /// Perform the scan.
        /// </summary>
        /// <param name="accessTokenId">The access token Identifier.</param>
        /// <param name="scanConfiguration">The scan configuration.</param>
        /// <param name="scanObjects">The scan objects.</param>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(
            Method = "PUT",
            UriTemplate = "scan/do?atid={accessTokenId}&scanConfiguration={scanConfiguration}",
            ResponseFormat = WebMessageFormat.Json)]
        void DoScan(
            string accessTokenId,
            string scanConfiguration,
            object scanObjects);

        /// <summary>
        /// Try to pause the scan.
        /// </summary>
        /// <param name="accessTokenId">The access token identifier.</param>
        /// <param name="pauseReason">The pause reason.</param>
        /// <returns>True if the scan was paused.</returns>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(
            Method = "GET",
            UriTemplate = "scan/trypause?atid={accessTokenId}&pausereason={pauseReason}",
            ResponseFormat = WebMessageFormat.Json)]
        bool TryPauseScan(string accessTokenId, string pauseReason);

        /// <summary>
        /// Try to resume the scan.
        /// </summary>
        /// <param name="accessTokenId">The access token identifier.</param>
        /// <param name="resumeReason">The resume reason.</param>
        /// <returns>True if the scan was resumed.</returns>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(
            Method = "GET",
            UriTemplate = "scan/tryresume?atid={accessTokenId}&resumereason={resumeReason}",
            ResponseFormat = WebMessageFormat.Json)]
        bool TryResumeScan(string accessTokenId, string resumeReason);
    }
}

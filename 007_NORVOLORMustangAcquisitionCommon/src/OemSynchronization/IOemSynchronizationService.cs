/*
 * Declares the web service contract for OEM synchronization, adding three operations to the
 * functional-module, keep-alive and test operations it inherits. Each added operation is an HTTP
 * GET that takes only an access token in the atid query parameter and returns nothing. Each can
 * report failure through either of two declared fault types.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.OemSynchronization
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests;

    [ServiceContract(Name = "IOemSynchronizationService", Namespace = "http://vendor.example/saturn/common/oemsynchronization")]
    public interface IOemSynchronizationService : IFunctionalModuleServiceBase, IKeepAliveService, ITestService
    {
        /// <summary>
        /// The token in the atid query value binds to accessTokenId by template variable name, so
        /// renaming the parameter breaks the binding.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(UriTemplate = "beammoved?atid={accessTokenId}", Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        void BeamMoved(string accessTokenId);

        /// <summary>
        /// Start and Stop have the same shape as BeamMoved and differ only in their URI path.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(UriTemplate = "start?atid={accessTokenId}", Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        void Start(string accessTokenId);

        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(UriTemplate = "stop?atid={accessTokenId}", Method = "GET", ResponseFormat = WebMessageFormat.Json)]
        void Stop(string accessTokenId);
    }
}

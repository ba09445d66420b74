/*
 * Declares the WCF contract shared by functional modules: keep-alive from IKeepAliveService, plus
 * GetEmpty, Lock and Unlock. Each of the three is reached by an HTTP GET whose atid query
 * parameter carries the access token, and each returns JSON.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components
{
    using System.Diagnostics.CodeAnalysis;
    using System.ServiceModel;
    using System.ServiceModel.Web;

    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;

    
    [ServiceContract(Name = "IFunctionalModuleServiceBase", Namespace = "http://devices.example/saturn/framework/components")]
    public interface IFunctionalModuleServiceBase : IKeepAliveService
    {
        /// <summary>
        /// This has the same signature, faults and UriTemplate as GetEmpty in
        /// IFrameworkComponentDiagnosticServiceBase.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Empty", Justification = "Allow for possibility of empty resultset in subclasses.")]
        string[][] GetEmpty(string accessTokenId);
        
        /// <summary>
        /// Lock sits at the relative path "lock" and returns a bool as JSON. It declares only
        /// FrameworkComponentFault, whereas GetEmpty also declares ComponentManagementFault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "lock?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        bool Lock(string accessTokenId);

        /// <summary>
        /// Unlock mirrors Lock at the path "unlock", with the same token parameter, bool result and
        /// single fault contract.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "unlock?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        bool Unlock(string accessTokenId);
    }
}

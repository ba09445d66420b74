/*
 * WCF contract, also exposed as an HTTP GET that answers in JSON, which a client calls with its
 * access token id to keep the management service and the functional modules alive.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using Framework.Components;

    /// <summary>
    /// The atid query parameter matches the one ReleaseComponent takes. Failures come back as
    /// either a ComponentManagementFault or a FrameworkComponentFault.
    /// </summary>
    [ServiceContract(Name = "IKeepAliveService", Namespace = "http://schemas.vendor.example/saturn/componentmanagement")]
    public interface IKeepAliveService
    {
        /// <summary>
        /// Keep the management service and all functional modules alive.     
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "keepalive?atid={accessTokenId}",
            ResponseFormat = WebMessageFormat.Json)]
        string KeepAlive(string accessTokenId);
    }
}

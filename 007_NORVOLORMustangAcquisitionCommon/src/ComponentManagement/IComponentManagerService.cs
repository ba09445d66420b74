namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    using System.ServiceModel;
    using System.ServiceModel.Web;

    /// <summary>
    /// Every operation answers HTTP GET with JSON, including operations that change state.
    /// </summary>
    [ServiceContract(Name = "IComponentManagerService", Namespace = "http://schemas.vendor.example/saturn/componentmanagement")]
    public interface IComponentManagerService
    {
        /// <summary>
        /// The caller names itself through owner. The returned AccessToken identifies the access
        /// for release and keep-alive.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [WebInvoke(Method="GET", UriTemplate = "access?componentId={componentId}&categoryId={categoryId}&owner={owner}",
            ResponseFormat = WebMessageFormat.Json)]
        AccessToken AccessComponent(string componentId, string categoryId, string owner);

        /// <summary>
        /// Gets all components that are currently accessed along with their access level.
        /// </summary>
        /// <returns>Array of access tokens</returns>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [WebInvoke(Method="GET", UriTemplate = "accesses",
            ResponseFormat = WebMessageFormat.Json)]
        AccessToken[] GetComponentAccesses();

        /// <summary>
        /// Gets all components that are discovered by the discovery service.
        /// </summary>
        /// <returns>array of descriptor fields</returns>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [WebInvoke(Method="GET", UriTemplate = "",
            ResponseFormat = WebMessageFormat.Json)]
        ComponentDescriptor[] GetComponentDescriptors();

        /// <summary>
        /// Releases the component access held by the given access token.
        /// </summary>
        /// <param name="accessTokenId">access token</param>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [WebInvoke(Method = "GET", UriTemplate = "release?atid={accessTokenId}",
            ResponseFormat = WebMessageFormat.Json)]
        string ReleaseComponent(string accessTokenId);
    }
}

/*
 * Declares a WCF service contract that combines the keep-alive, register-access and test service
 * contracts into one diagnostic interface and adds GetEmpty to them.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components
{
    #region Using Directives

    using System.Diagnostics.CodeAnalysis;
    using System.ServiceModel;
    using System.ServiceModel.Web;

    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests;

    #endregion

    [ServiceContract(Name = "IFrameworkComponentDiagnosticServiceBase", Namespace = "http://devices.example/saturn/framework/components")]
    public interface IFrameworkComponentDiagnosticServiceBase
        : IKeepAliveService, IRegisterAcccessService, ITestService
    {
        /// <summary>
        /// GetEmpty answers an HTTP GET on the base address and takes the token from the atid query
        /// parameter. It returns a jagged string array as JSON and may fault with either of the two
        /// listed fault contracts.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Empty", Justification = "Allow for possibility of empty resultset in subclasses.")]
        string[][] GetEmpty(string accessTokenId);
    }
}

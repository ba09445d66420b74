/*
 * Declares a diagnostics service as a WCF contract whose operations are also reachable over HTTP,
 * each mapped by its UriTemplate to a route and answering in JSON. Tests are found with
 * GetAvailableTests, and their settings and defaults are read by test name, source id and source
 * category. CreateTest, again by name and source, returns a TestProgress, while the start, stop,
 * end, resume and progress calls, and the per-test settings and results calls, address a test by
 * the testId segment in the path. Every operation takes the caller's access token through the atid
 * query parameter, and the contract inherits the operations of IFunctionalModuleServiceBase and
 * IKeepAliveService.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics
{
    [ServiceContract(Name = "IDiagnosticsService", Namespace = "http://vendor.example/saturn/systemdiagnostics")]
    public interface IDiagnosticsService : IFunctionalModuleServiceBase, IKeepAliveService
    {
        /// <summary>
        /// Each template variable binds to the parameter of the same name, so renaming a parameter
        /// without editing the template breaks the route.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "tests?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        TestDescriptor[] GetAvailableTests(string accessTokenId);

        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "test-settings?atid={accessTokenId}&test={testName}&sid={sourceId}&scat={sourceCategory}", ResponseFormat = WebMessageFormat.Json)]
        PropertyObjectInfo[] GetTestSettings(string accessTokenId, string testName, string sourceId, string sourceCategory);

        /// <summary>
        /// The ids argument is one query string, not an array, so how several ids are joined inside
        /// it is up to the implementation.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "test-settings-defaults?atid={accessTokenId}&test={testName}&sid={sourceId}&scat={sourceCategory}&ids={ids}", ResponseFormat = WebMessageFormat.Json)]
        PropertyObject[] GetDefaultSettingsByIds(string accessTokenId, string testName, string sourceId, string sourceCategory, string ids);

        /// <summary>
        /// Like the other lifecycle calls, this is bound to HTTP GET, so the command and all its
        /// arguments travel in the query string.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "create-test?atid={accessTokenId}&test={testName}&sid={sourceId}&scat={sourceCategory}", ResponseFormat = WebMessageFormat.Json)]
        TestProgress CreateTest(string accessTokenId, string testName, string sourceId, string sourceCategory);

        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/start?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        TestProgress StartTest(string testId, string accessTokenId);

        /// <summary>
        /// forceStop arrives as the raw query text of force, because the parameter is a string;
        /// turning it into a flag is left to the implementation.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/stop?force={forceStop}&atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        TestProgress StopTest(string testId, string forceStop, string accessTokenId);

        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/end?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        TestProgress EndTest(string testId, string accessTokenId);

        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/resume?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        TestProgress ResumeTest(string testId, string accessTokenId);

        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/progress?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        TestProgress GetTestProgress(string testId, string accessTokenId);

        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/available-settings?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        PropertyObjectInfo[] GetAvailableSettings(string testId, string accessTokenId);

        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/settings?atid={accessTokenId}&ids={ids}", ResponseFormat = WebMessageFormat.Json)]
        PropertyObject[] GetSettingsByIds(string testId, string accessTokenId, string ids);

        /// <summary>
        /// GetSetting, SetSetting and SetSettingById declare no FaultContract, so in WCF a typed
        /// ComponentManagementFault or FrameworkComponentFault thrown by them does not reach the
        /// client as that typed fault.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/setting/{id}?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        PropertyObject GetSetting(string testId, string accessTokenId, string id);

        /// <summary>
        /// The id and value both come from the request URI: id from the path segment and value from
        /// the query.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/setting/{id}?atid={accessTokenId}&value={value}", ResponseFormat = WebMessageFormat.Json)]
        bool SetSetting(string testId, string accessTokenId, string id, string value);

        /// <summary>
        /// This matches SetSetting except that id is taken from the query instead of the path, so
        /// both URI forms can be used.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/setting?atid={accessTokenId}&id={id}&value={value}", ResponseFormat = WebMessageFormat.Json)]
        bool SetSettingById(string testId, string accessTokenId, string id, string value);

        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/available-results?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        PropertyObjectInfo[] GetAvailableResults(string testId, string accessTokenId);

        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/results?atid={accessTokenId}&ids={ids}", ResponseFormat = WebMessageFormat.Json)]
        PropertyObject[] GetResultsByIds(string testId, string accessTokenId, string ids);

        // Diagnostics functions
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [WebInvoke(Method = "GET", UriTemplate = "access-tokens?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        AccessTokenInfo[] GetComponentAccessTokens(string accessTokenId);

        /// <summary>
        /// This is the only PUT operation; data appears in no template, so WCF reads it from the
        /// request body.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "PUT", UriTemplate = "echo?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        void SetEcho(string accessTokenId, object data);

        /// <summary>
        /// GetEcho is the GET on the same echo route as SetEcho and returns an untyped object.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "echo?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        object GetEcho(string accessTokenId);
    }
}

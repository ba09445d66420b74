namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests
{
    using ComponentManagement;
    using Framework.Components;
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using PropertyBag;

    /// <summary>
    /// Describes the contract for tests.
    /// </summary>
    [ServiceContract(Name = "ITestService", Namespace = "http://vendor.example/tests")]
    public interface ITestService
    {
        /// <summary>
        /// Retrieves the list of available tests.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "tests?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        TestDescriptor[] GetAvailableTests(string accessTokenId);

        /// <summary>
        /// Creates a test.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "create-test?atid={accessTokenId}&test={testName}", ResponseFormat = WebMessageFormat.Json)]
        TestProgress CreateTest(string accessTokenId, string testName);

        /// <summary>
        /// Validates and starts a test.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/start?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        TestProgress StartTest(string testId, string accessTokenId);

        /// <summary>
        /// Stops a test.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/stop?force={forceStop}&atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        TestProgress StopTest(string testId, string forceStop, string accessTokenId);

        /// <summary>
        /// Ends a test.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/end?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        TestProgress EndTest(string testId, string accessTokenId);

        /// <summary>
        /// Resumes a test.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/resume?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        TestProgress ResumeTest(string testId, string accessTokenId);

        /// <summary>
        /// Gets the test progress report
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/progress?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        TestProgress GetTestProgress(string testId, string accessTokenId);

        /// <summary>
        /// Gets the list of available settings.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/available-settings?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        PropertyObjectInfo[] GetAvailableSettings(string testId, string accessTokenId);

        /// <summary>
        /// Gets the requests settings objects
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/settings?atid={accessTokenId}&ids={ids}", ResponseFormat = WebMessageFormat.Json)]
        PropertyObject[] GetSettingsByIds(string testId, string accessTokenId, string ids);

        /// <summary>
        /// Gets the requested setting object
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/setting/{id}?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        PropertyObject GetSetting(string testId, string accessTokenId, string id);

        /// <summary>
        /// Update a test setting
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/setting/{id}?atid={accessTokenId}&value={value}", ResponseFormat = WebMessageFormat.Json)]
        bool SetSetting(string testId, string accessTokenId, string id, string value);


        /// <summary>
        /// Gets the list of available test results.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/available-results?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        PropertyObjectInfo[] GetAvailableResults(string testId, string accessTokenId);

        /// <summary>
        /// Gets the requests test data objects
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "test/{testId}/results?atid={accessTokenId}&ids={ids}", ResponseFormat = WebMessageFormat.Json)]
        PropertyObject[] GetResultsByIds(string testId, string accessTokenId, string ids);
    }
}

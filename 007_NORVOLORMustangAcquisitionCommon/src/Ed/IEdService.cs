/*
 * Declares the web service contract for acquisition control, adding start, ADC-sample start, stop,
 * pause and resume to the operations inherited from IFunctionalModuleServiceBase,
 * IKeepAliveService and ITestService. Each operation here is an HTTP GET that takes its arguments
 * as query-string text and returns JSON. Each can also fail with a ComponentManagementFault or a
 * FrameworkComponentFault.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using System.ServiceModel;
using System.ServiceModel.Web;


namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed
{
    [ServiceContract(Name = "IEdService", Namespace = "http://analyzer.example/saturn/ed")]
    public interface IEdService : IFunctionalModuleServiceBase, IKeepAliveService, ITestService
    {
        /// <summary>
        /// WCF binds UriTemplate variables to parameters by name, so atid maps to accessTokenId and
        /// syncmode to synchronizationMode. Renaming one side without the other breaks the binding.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "start?atid={accessTokenId}&syncmode={synchronizationMode}", ResponseFormat = WebMessageFormat.Json)]
        void StartAcquisition(string accessTokenId, string synchronizationMode);

        /// <summary>
        /// All four arguments, including samplePeriod and numberOfSampleSets, arrive as strings,
        /// and the contract itself does no parsing.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "startadcsample?atid={accessTokenId}&sampleMode={sampleMode}&samplePeriod={samplePeriod}&numberOfSampleSets={numberOfSampleSets}", ResponseFormat = WebMessageFormat.Json)]
        void StartAdcSampleAcquisition(string accessTokenId, string sampleMode, string samplePeriod, string numberOfSampleSets);

        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "stop?atid={accessTokenId}&stopMode={stopMode}", ResponseFormat = WebMessageFormat.Json)]
        void StopAcquisition(string accessTokenId, string stopMode);

        /// <summary>
        /// Unlike the void operations, the Try methods report their outcome as a bool in the JSON
        /// response.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "trypause?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        bool TryPauseAcquisition(string accessTokenId);

        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "tryresume?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        bool TryResumeAcquisition(string accessTokenId);
    }
}

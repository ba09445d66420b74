/*
 * Defines a WCF debug service contract for streaming buffer access on top of the inherited
 * diagnostic, keep-alive, register-access and test contracts. The threshold and raw-data
 * operations are HTTP GET endpoints that return JSON and take their arguments as query strings.
 * The access token is passed as atid on every call. Stream data is delivered through a WebSocket
 * operation that pushes uint arrays to a caller-supplied IStreamDataHandler.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Web;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.DBMM
{
    [ServiceContract(Namespace = "http://analysis.example/saturn/framework/components/dbmm",
                     Name = "IDBMMDebugService")]
    public interface IDBMMDebugService : IFrameworkComponentDiagnosticServiceBase, IKeepAliveService, IRegisterAcccessService, ITestService
    {
        /// <summary>
        /// newValue arrives as a string and the result is a uint; both threshold operations share
        /// this shape.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "stream/buffer/lowThreshold?newValue={newValue}&atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        uint StreamBufferLowThreshold(string accessTokenId, string newValue);

        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "stream/buffer/notificationThreshold?newValue={newValue}&atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        uint StreamBufferNotificationThreshold(string accessTokenId, string newValue);

        /// <summary>
        /// This operation is declared with WebSocketConnection rather than WebInvoke and has no
        /// FaultContract. Data goes to the client handler as uint[] chunks, and the length query
        /// value is passed through as a string.
        /// </summary>
        [OperationContract]
        [WebSocketConnection(UriTemplate = "stream?length={length}&atid={accessTokenId}")]
        void HandleStreamWebSocketRequest(string length, string accessTokenId, IStreamDataHandler<uint[]> client);

        /// <summary>
        /// This is the only operation in this contract that returns a bool.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "stream/raw-data/open?newValue={newValue}&atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        bool StreamRawOpen(string accessTokenId, string newValue);

        /// <summary>
        /// Takes only the access token, with no newValue parameter.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "stream/raw-data/uri?atid={accessTokenId}", ResponseFormat = WebMessageFormat.Json)]
        uint StreamRawUri(string accessTokenId);
    }
}

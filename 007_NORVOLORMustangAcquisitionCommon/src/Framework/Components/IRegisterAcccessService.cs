/*
 * Declares a WCF contract for reading and writing registers through HTTP GET. Every argument,
 * including offset, count, mask and value, arrives as query-string text, and results come back as
 * JSON.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components
{
    using System.ServiceModel;
    using System.ServiceModel.Web;

    using JetBrains.Annotations;

    [ServiceContract(Name = "IRegisterAcccessService", Namespace = "http://devices.example/saturn/framework/components")]
    public interface IRegisterAcccessService
    {
        [OperationContract]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "getregister?atid={accessTokenId}&offset={offset}", ResponseFormat = WebMessageFormat.Json)]
        [Pure]
        uint GetRegister(string accessTokenId, string offset);

        [OperationContract]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "getregisters?atid={accessTokenId}&offset={offset}&count={count}", ResponseFormat = WebMessageFormat.Json)]
        [Pure]
        uint[] GetRegisters(string accessTokenId, string offset, string count);

        /// <summary>
        /// SetRegister carries no [Pure] annotation because it writes. It passes mask and value as
        /// separate query parameters and returns a bool.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "setregister?atid={accessTokenId}&offset={offset}&mask={mask}&value={value}", ResponseFormat = WebMessageFormat.Json)]
        bool SetRegister(string accessTokenId, string offset, string mask, string value);
    }
}

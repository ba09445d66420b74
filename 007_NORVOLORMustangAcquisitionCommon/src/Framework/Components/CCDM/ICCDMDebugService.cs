/*
 * Defines a WCF debug service contract that adds two SPI operations to the diagnostic, keep-alive,
 * register-access and test contracts it inherits. Both operations are bound to HTTP GET query
 * strings, and every argument arrives as a string for the implementation to convert.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.CCDM
{
    [ServiceContract(Namespace = "http://analysis.example/saturn/framework/components/ccdm",
                     Name = "ICCDMDebugService")]
    public interface ICCDMDebugService : IFrameworkComponentDiagnosticServiceBase, IKeepAliveService, IRegisterAcccessService, ITestService
    {
        /// <summary>
        /// UriTemplate binds the query parameter atid to accessTokenId; target, type and data map
        /// by name. Callers may receive either declared fault type.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "spi-read?atid={accessTokenId}&target={target}&type={type}&data={data}")]
        uint SpiRead(string accessTokenId, string target, string type, string data);
        
        /// <summary>
        /// Takes the same query shape as SpiRead but returns a string instead of a uint.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ComponentManagementFault))]
        [FaultContract(typeof(FrameworkComponentFault))]
        [WebInvoke(Method = "GET", UriTemplate = "spi-write?atid={accessTokenId}&target={target}&type={type}&data={data}")]
        string SpiWrite(string accessTokenId, string target, string type, string data);
    }
}

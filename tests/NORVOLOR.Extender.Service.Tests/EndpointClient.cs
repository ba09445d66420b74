using System.Configuration;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Configuration;

using NORVOLOR.Extender.Server;
using NORVOLOR.XSyncAcquisition;

using Xunit;

namespace NORVOLOR.Extender.Service.Tests
{
    /// <summary>
    /// A WCF client of the endpoint that the program's configuration gives ExtenderControlServer.
    /// </summary>
    internal static class EndpointClient
    {
        /// <summary>
        /// Calls one EDS_ operation on the endpoint.
        /// </summary>
        public static string CallGetPrimaryDevice()
        {
            var services = (ServicesSection)ConfigurationManager.GetSection("system.serviceModel/services");
            var address = services.Services[typeof(ExtenderControlServer).FullName].Endpoints[0].Address;
            var factory = new ChannelFactory<IXSyncAcquisition>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(address));
            try
            {
                return factory.CreateChannel().EDS_GetPrimaryDevice();
            }
            finally
            {
                factory.Abort();
            }
        }

        /// <summary>
        /// Asserts that nothing listens on the endpoint. The client reports the refused connection
        /// as EndpointNotFoundException on .NET and as the SocketException itself on Mono.
        /// </summary>
        public static void AssertClosed()
        {
            var error = Record.Exception(() => CallGetPrimaryDevice());
            Assert.True(error is EndpointNotFoundException || error is SocketException, "Expected a refused connection, got: " + error);
        }
    }
}

/*
 * Tests for ExtenderNTService hosting, checked through EndpointClient. While started, the endpoint
 * answers with a licence fault. Once stopped, connections are refused, and a second stop is
 * accepted.
 */
using System.ServiceModel;

using Xunit;

// Every test that hosts the service opens the same configured endpoint.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NORVOLOR.Extender.Service.Tests
{
    public class ExtenderNTServiceTests
    {
        [Fact]
        public void StartService_OpensEndpoint_ClientGetsLicenceRefusal()
        {
            using (var service = new ExtenderNTService())
            {
                service.StartService();

                // A fault from the server, rather than a refused connection, shows the endpoint is
                // open. Its detail type shows the call was refused over the licence.
                var fault = Assert.Throws<FaultException<ExceptionDetail>>(() => EndpointClient.CallGetPrimaryDevice());
                Assert.Equal(typeof(LicenseCheckException).FullName, fault.Detail.Type);

                service.StopService();
            }
        }

        [Fact]
        public void StopService_ClosesEndpoint_AndSecondStopIsHarmless()
        {
            using (var service = new ExtenderNTService())
            {
                service.StartService();
                service.StopService();

                EndpointClient.AssertClosed();
                // Called again after the endpoint has already closed; the test passes only if this
                // does not throw.
                service.StopService();
            }
        }
    }
}

/*
 * Checks a bag served over HTTP and JSON by ComponentServer and reached through
 * PropertyBagProviderJSON. The constructor gives the bag a dynamic area property bound to the area
 * field, with a capability range of 1 to 50, plus a stored detector type. It then starts the
 * server and connects the provider to its endpoint. Tests write through provider.PropertyBag and
 * check the field, or change the served bag and wait for the client's PropertyChanged.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests
{
    using System;
    using System.Threading;
    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.JSON;
    using Xunit;

    /// <summary>
    /// A bag published by PropertyBagWebServiceJSON on this machine and used through PropertyBagProviderJSON.
    /// </summary>
    public sealed class JsonBagServiceTests : IDisposable
    {
        private readonly PropertyBag bag = new PropertyBag("Detector", true);
        private readonly ComponentServer server;
        private readonly PropertyBagProviderJSON provider;
        /// <summary>
        /// The dynamic property's getter and setter use this field, so remote writes can be checked
        /// on it directly.
        /// </summary>
        private double area = 10;

        public JsonBagServiceTests()
        {
            bag.AddDynamicProperty(DetectorPropertyId.DetectorArea, () => area, v => area = v);
            // The range makes 60 invalid, which the write-collection test relies on.
            bag.SetCapability(DetectorPropertyId.DetectorArea, new CapabilityRange<double>(1, 50));
            bag.AddBagStoredProperty(DetectorPropertyId.DetectorTypeId, "SDD");
            server = new ComponentServer(bag);
            provider = new PropertyBagProviderJSON(server.EndPoint, "tests", "detector", ComponentCategory.FunctionalModule);
        }

        public void Dispose()
        {
            // The provider is closed before the server it is connected to.
            provider.Dispose();
            server.Dispose();
        }

        [Fact]
        public void RemoteBag_IsReadWrittenAndReportsChanges()
        {
            var client = provider.PropertyBag;
            var changed = new ManualResetEventSlim();
            // Only the change to "SiLi" is awaited, so other notices on the client do not release
            // the wait.
            client.PropertyChanged += (s, e) =>
            {
                if (e.FullPath == "DetectorTypeId" && Equals(e.State, "SiLi"))
                {
                    changed.Set();
                }
            };

            Assert.Equal(10.0, client.GetValue<DetectorPropertyId, double>(DetectorPropertyId.DetectorArea));
            Assert.Equal("Detector area", client.FindObjectInformation("DetectorArea").DisplayName);

            // A write by path string runs the served bag's setter and lands in the field.
            client.SetValue("DetectorArea", 12.5);
            Assert.Equal(12.5, area);

            // The change is made on the served bag, and the client learns of it only through a
            // notice.
            bag.SetValue("DetectorTypeId", "SiLi");
            Assert.True(changed.Wait(TimeSpan.FromSeconds(20)));
            Assert.Equal("SiLi", client.GetValue<string>("DetectorTypeId"));
        }

        [Fact]
        public void RemoteWriteCollection_IsAppliedOrRefusedByTheServedBag()
        {
            var client = provider.PropertyBag;

            var accepted = client.CreateWriteCollection();
            accepted.Add(DetectorPropertyId.DetectorArea, 20.0);
            // 20 lies within 1 to 50, so the collection is applied and reports true.
            Assert.True(client.SetWriteCollection(accepted, new ValidationResults()));
            Assert.Equal(20.0, area);

            var refused = client.CreateWriteCollection();
            refused.Add(DetectorPropertyId.DetectorArea, 60.0);
            // 60 is out of range, so the collection is refused as a whole and the area stays at
            // 20.
            Assert.False(client.SetWriteCollection(refused, new ValidationResults()));
            Assert.Equal(20.0, area);
        }
    }
}

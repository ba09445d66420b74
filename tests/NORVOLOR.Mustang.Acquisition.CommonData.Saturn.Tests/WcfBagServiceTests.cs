/*
 * Checks a bag served by PropertyBagWCFService over duplex net.tcp without security on a free
 * loopback port. SessionPerClient is added to the host before Open. It replaces the instance
 * provider, so each session gets its own service on the shared bag, holding that caller's callback
 * channel. On the client side, a Callbacks object opens the duplex channel, and
 * PropertyBagWCFClient wraps it; notices pushed by the service reach the client through Callbacks.
 * Dispose aborts both ends.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests
{
    using System;
    using System.Collections.ObjectModel;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;
    using System.Threading;
    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;
    using Xunit;

    /// <summary>
    /// A bag served by the duplex PropertyBagWCFService over net.tcp on this machine and used
    /// through PropertyBagWCFClient.
    /// </summary>
    public sealed class WcfBagServiceTests : IDisposable
    {
        private readonly PropertyBag bag = new PropertyBag("Detector", true);
        private readonly ServiceHost host;
        private readonly DuplexChannelFactory<IPropertyBagContractWCF> factory;
        private readonly PropertyBagWCFClient client;
        private double area = 10;

        public WcfBagServiceTests()
        {
            // Same bag layout as the JSON tests: area bound to the field, range 1 to 50, stored
            // detector type.
            bag.AddDynamicProperty(DetectorPropertyId.DetectorArea, () => area, v => area = v);
            bag.SetCapability(DetectorPropertyId.DetectorArea, new CapabilityRange<double>(1, 50));
            bag.AddBagStoredProperty(DetectorPropertyId.DetectorTypeId, "SDD");

            var address = new Uri("net.tcp://127.0.0.1:" + ComponentServer.FreePort() + "/propertybag");
            host = new ServiceHost(typeof(PropertyBagWCFService), address);
            host.AddServiceEndpoint(typeof(IPropertyBagContractWCF), new NetTcpBinding(SecurityMode.None) { HostNameComparisonMode = HostNameComparisonMode.Exact }, string.Empty);
            // The behavior must be in place before Open, which is when WCF applies dispatch
            // behaviors.
            host.Description.Behaviors.Add(new SessionPerClient(bag));
            host.Open();

            // The callback object must exist before the factory, but the client it forwards to can
            // only be made from the channel. It is therefore linked afterwards.
            var callbacks = new Callbacks();
            factory = new DuplexChannelFactory<IPropertyBagContractWCF>(new InstanceContext(callbacks), new NetTcpBinding(SecurityMode.None), new EndpointAddress(address));
            var channel = factory.CreateChannel();
            // The factory delegate returns the one channel every time.
            client = new PropertyBagWCFClient(() => channel);
            callbacks.Client = client;
        }

        public void Dispose()
        {
            // Abort tears both ends down at once without waiting for a graceful close.
            factory.Abort();
            host.Abort();
        }

        [Fact]
        public void RemoteBag_IsReadWrittenAndPushesChanges()
        {
            var changed = new ManualResetEventSlim();
            client.PropertyChanged += (s, e) =>
            {
                if (e.FullPath == "DetectorTypeId")
                {
                    changed.Set();
                }
            };

            Assert.Equal(10.0, client.GetValue<DetectorPropertyId, double>(DetectorPropertyId.DetectorArea));
            client.SetValue("DetectorArea", 12.5);
            Assert.Equal(12.5, area);

            // The change on the served bag reaches the client as a callback through Callbacks.
            bag.SetValue("DetectorTypeId", "SiLi");
            Assert.True(changed.Wait(TimeSpan.FromSeconds(20)));
            Assert.Equal("SiLi", client.GetValue<string>("DetectorTypeId"));

            var collection = client.CreateWriteCollection();
            collection.Add(DetectorPropertyId.DetectorArea, 20.0);
            // 20 is inside the 1 to 50 range, so the collection is applied.
            Assert.True(client.SetWriteCollection(collection, new ValidationResults()));
            Assert.Equal(20.0, area);
        }

        /// <summary>
        /// The callback object the channel is opened with; it hands the service's notices to the
        /// client, which is made after the channel.
        /// </summary>
        private sealed class Callbacks : IPropertyBagCallbackContractWCF
        {
            /// <summary>
            /// Set only after the client exists, which is after the channel is opened.
            /// </summary>
            public IPropertyBagCallbackContractWCF Client { get; set; }

            public void PropertyBagEvent(string newEvents)
            {
                // Notices arriving before Client is set are dropped.
                Client?.PropertyBagEvent(newEvents);
            }
        }

        /// <summary>
        /// What the program hosting the service provides: one service instance per session, on
        /// the served bag, calling back the session's client.
        /// </summary>
        private sealed class SessionPerClient : IServiceBehavior, IInstanceProvider, IPropertyBagProvider
        {
            public SessionPerClient(IPropertyBag bag)
            {
                PropertyBag = bag;
            }

            public IPropertyBag PropertyBag { get; }

            public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
            {
            }

            /// <summary>
            /// Every endpoint of every channel dispatcher gets this object as its instance
            /// provider.
            /// </summary>
            public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
            {
                foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
                {
                    foreach (var endpoint in dispatcher.Endpoints)
                    {
                        endpoint.DispatchRuntime.InstanceProvider = this;
                    }
                }
            }

            public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
            {
            }

            public object GetInstance(InstanceContext instanceContext)
            {
                return GetInstance(instanceContext, null);
            }

            /// <summary>
            /// Called by WCF inside an incoming operation, so OperationContext.Current holds that
            /// session's callback channel. The service gets this object as its provider, through
            /// which it reaches the bag.
            /// </summary>
            public object GetInstance(InstanceContext instanceContext, Message message)
            {
                return new PropertyBagWCFService(this, OperationContext.Current.GetCallbackChannel<IPropertyBagCallbackContractWCF>());
            }

            /// <summary>
            /// Each instance is disposed when WCF releases it, which requires the service type to
            /// implement IDisposable.
            /// </summary>
            public void ReleaseInstance(InstanceContext instanceContext, object instance)
            {
                ((IDisposable)instance).Dispose();
            }
        }
    }
}

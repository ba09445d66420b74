/*
 * Serves one property bag over HTTP on the loopback address, together with the component-manager
 * calls used to obtain it. A client calls AccessComponent for a token; the token is kept in the
 * accesses map, and the bag is registered for it through the base class's AddBag. ReleaseComponent
 * removes that pair again. The host uses this single instance and allows concurrent calls, so the
 * map is concurrent. The host opens in the constructor and closes in Dispose.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.ServiceModel;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure.WebChannel;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.JSON;

    /// <summary>
    /// The components' web service: the component manager and the bags it hands out.
    /// </summary>
    [ServiceContract]
    public interface IComponentServer : IComponentManagerService, IPropertyBagContractJSON
    {
    }

    /// <summary>
    /// Stand-in for the framework's component manager, a host program that isn't here: it hands
    /// out an access token for one bag and serves that bag through PropertyBagWebServiceJSON, at
    /// http://127.0.0.1:(free port)/components.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class ComponentServer : PropertyBagWebServiceJSON, IComponentServer, IDisposable
    {
        /// <summary>
        /// Every access token handed out serves this same bag.
        /// </summary>
        private readonly IPropertyBag bag;
        private readonly ServiceHost host;
        /// <summary>
        /// Keyed by the token id as a string, so the id ReleaseComponent receives finds its entry
        /// directly.
        /// </summary>
        private readonly ConcurrentDictionary<string, AccessTokenInfo> accesses = new ConcurrentDictionary<string, AccessTokenInfo>();

        public ComponentServer(IPropertyBag bag)
        {
            this.bag = bag;
            EndPoint = new IPEndPoint(IPAddress.Loopback, FreePort());
            host = new ServiceHost(this, new Uri("http://" + EndPoint + "/components"));
            var binding = new WebHttpBinding { ContentTypeMapper = new MyRawMapper(), HostNameComparisonMode = HostNameComparisonMode.Exact };
            host.AddServiceEndpoint(typeof(IComponentServer), binding, string.Empty).Behaviors.Add(new NewtonsoftJsonBehavior());
            // After Open returns, the service is listening, so callers can use EndPoint at once.
            host.Open();
        }

        public IPEndPoint EndPoint { get; }

        /// <summary>
        /// Binding to port 0 lets the system choose an unused port, which is read back and released
        /// for the caller to bind.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Each call makes a new token with a fresh Guid, so two calls give two tokens that both
        /// reach the one bag.
        /// </summary>
        public AccessToken AccessComponent(string componentId, string categoryId, string owner)
        {
            var info = new AccessTokenInfo(new AccessToken(null, Guid.NewGuid(), owner));
            accesses[info.AccessToken.TokenId.ToString()] = info;
            AddBag(info, bag);
            return info.AccessToken;
        }

        /// <summary>
        /// Returns a snapshot of the tokens currently held.
        /// </summary>
        public AccessToken[] GetComponentAccesses()
        {
            return accesses.Values.Select(a => a.AccessToken).ToArray();
        }

        public ComponentDescriptor[] GetComponentDescriptors()
        {
            // No component descriptors are published.
            return new ComponentDescriptor[0];
        }

        /// <summary>
        /// An unknown or already released id is ignored. The id comes back either way.
        /// </summary>
        public string ReleaseComponent(string accessTokenId)
        {
            AccessTokenInfo info;
            if (accesses.TryRemove(accessTokenId, out info))
            {
                RemoveBag(info);
            }

            return accessTokenId;
        }

        public void Dispose()
        {
            host.Close();
        }
    }
}

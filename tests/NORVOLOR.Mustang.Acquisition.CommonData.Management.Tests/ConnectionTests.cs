/*
 * Exercises the connection layer end to end. ConnectionFactory turns a session name, role, host
 * and path into a ConnectionInfo, and that info into a NamedPipeConnection or TCPConnection. Each
 * live test starts a server, builds its client from the server's own Uri, and waits for the server
 * to report the connection before any ping. Status changes after a ping are polled with
 * SpinWait.SpinUntil for up to 30 seconds rather than read once.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication;
using Xunit;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void FactoryGivesANamedPipeForTheLocalHostAndTcpOnAFreePortOtherwise()
        {
            var pipeInfo = ConnectionFactory.ConnectionInfoObject("session", InstanceBehaviour.Server, "127.0.0.1", "/spectra", "id");
            Assert.Equal(ConnectionProtocol.NamedPipe, pipeInfo.ConnectionProtocol);
            Assert.Equal("net.pipe://127.0.0.1/session/spectra", pipeInfo.Uri.ToString());
            Assert.IsType<NamedPipeConnection>(ConnectionFactory.ConnectionObject<IServerConnection>(pipeInfo));

            // The machine's host name gives TCP instead; the caller passes no port, and the test
            // only requires the one in the Uri to be above zero.
            var tcpInfo = ConnectionFactory.ConnectionInfoObject("session", InstanceBehaviour.Server, Dns.GetHostName(), "/spectra", "id");
            Assert.Equal(ConnectionProtocol.TCP, tcpInfo.ConnectionProtocol);
            Assert.Equal("net.tcp", tcpInfo.Uri.Scheme);
            Assert.True(tcpInfo.Uri.Port > 0);
            Assert.IsType<TCPConnection>(ConnectionFactory.ConnectionObject<IServerConnection>(tcpInfo));

            // Client info built from a Uri takes its protocol from the scheme: net.pipe gives
            // NamedPipe, and the server's net.tcp Uri gives TCP.
            Assert.Equal(ConnectionProtocol.NamedPipe, ConnectionFactory.ConnectionInfoObject(new Uri("net.pipe://localhost/s"), InstanceBehaviour.Client, "id").ConnectionProtocol);
            Assert.Equal(ConnectionProtocol.TCP, ConnectionFactory.ConnectionInfoObject(tcpInfo.Uri, InstanceBehaviour.Client, "id").ConnectionProtocol);
            // A protocol value outside the enum makes ConnectionObject throw
            // InvalidOperationException instead of building any connection.
            var unknown = new ConnectionInfo(tcpInfo.Uri, (ConnectionProtocol)99, InstanceBehaviour.Client, "id");
            Assert.Throws<InvalidOperationException>(() => ConnectionFactory.ConnectionObject<IClientConnection>(unknown));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ClientConnectsToServerAndPings(bool tcp)
        {
            // Both protocols run the same script: "localhost" gives the pipe and the host name
            // gives TCP, as the factory test sets out.
            var host = tcp ? Dns.GetHostName() : "localhost";
            // A fresh GUID as the session name gives each run an endpoint of its own.
            var serverInfo = ConnectionFactory.ConnectionInfoObject(Guid.NewGuid().ToString("N"), InstanceBehaviour.Server, host, "/ping", null);
            using (var server = ConnectionFactory.ConnectionObject<IServerConnection>(serverInfo))
            using (var client = ConnectionFactory.ConnectionObject<IClientConnection>(ConnectionFactory.ConnectionInfoObject(serverInfo.Uri, InstanceBehaviour.Client, "client")))
            {
                // The handler is attached before Start so a connection made straight away still
                // sets the event; Wait allows it four seconds.
                var connected = new ManualResetEventSlim();
                server.Connected += (s, e) => connected.Set();
                server.Start();
                Assert.Equal(ConnectionStatus.Disconnected, client.Status);
                client.Connect();
                Assert.True(connected.Wait(4000));
                Assert.Equal(ConnectionStatus.Connected, client.Status);

                // Each round shows the ping cycle: after server.Ping returns true the server reads
                // NotAvailable until the client pings, then Connected again; the second round
                // shows the cycle repeats.
                for (int i = 0; i < 2; i++)
                {
                    Assert.True(server.Ping());
                    Assert.True(SpinWait.SpinUntil(() => server.Status == ConnectionStatus.NotAvailable, 30000));
                    Assert.True(client.Ping());
                    Assert.True(SpinWait.SpinUntil(() => server.Status == ConnectionStatus.Connected, 30000));
                }

                client.Disconnect();
                Assert.Equal(ConnectionStatus.Disconnected, client.Status);
            }
        }

        [Fact]
        public void TcpStatusShowsAPeerLostWhileTheServerWaitsForAPing()
        {
            var (server, client) = ConnectedPair(Dns.GetHostName());
            using (server)
            {
                Assert.True(server.Ping());
                Assert.True(SpinWait.SpinUntil(() => server.Status == ConnectionStatus.NotAvailable, 30000));
                // The client is disposed while the server is in the NotAvailable state after its
                // ping, and over TCP the server must then move to Disconnected.
                client.Dispose();
                Assert.True(SpinWait.SpinUntil(() => server.Status == ConnectionStatus.Disconnected, 30000));
            }
        }

        [Fact]
        public void NamedPipeStatusShowsALostPeerOnceAPingFails()
        {
            var (server, client) = ConnectedPair("localhost");
            using (client)
            {
                // Over a pipe, the lost server shows when the client next pings: Ping throws
                // IOException, and only after that does Status read Disconnected.
                server.Dispose();
                Assert.Throws<IOException>(() => client.Ping());
                Assert.Equal(ConnectionStatus.Disconnected, client.Status);
            }
        }

        [Fact]
        public void TcpPingAfterATimedOutPingSkipsTheLateEchoAndSucceeds()
        {
            var (server, client) = ConnectedPair(Dns.GetHostName());
            using (server)
            using (client)
            {
                // The first client Ping returns false; the second, run on another task, must
                // return true once the server has pinged, seen Connected and pinged again, so a
                // timed-out ping does not leave the connection unusable.
                Assert.False(client.Ping());
                var secondPing = Task.Run(() => client.Ping());
                Assert.True(server.Ping());
                Assert.True(SpinWait.SpinUntil(() => server.Status == ConnectionStatus.Connected, 30000));
                Assert.True(server.Ping());
                Assert.True(secondPing.Result);
            }
        }

        [Fact]
        public void PingReturnsFalseWhenThePeerIsLostWhileWaitingForTheEcho()
        {
            var (server, client) = ConnectedPair("localhost");
            using (client)
            {
                var ping = Task.Run(() => client.Ping());
                // A non-null PingTask is taken as the client being inside Ping and waiting, so the
                // server is disposed only mid-wait; the cast reaches that member on Connection.
                Assert.True(SpinWait.SpinUntil(() => ((Connection)client).PingTask != null, 30000));
                server.Dispose();
                // Losing the peer during the wait gives false, unlike the IOException raised when
                // the pipe is already gone before Ping is called.
                Assert.False(ping.Result);
            }
        }

        /// <summary>
        /// Returns a started server and a client whose connection the server has confirmed through
        /// IsConnected; the caller owns both and disposes them, and some tests dispose one early to
        /// cut the connection.
        /// </summary>
        private static (IServerConnection, IClientConnection) ConnectedPair(string host)
        {
            var serverInfo = ConnectionFactory.ConnectionInfoObject(Guid.NewGuid().ToString("N"), InstanceBehaviour.Server, host, string.Empty, null);
            var server = ConnectionFactory.ConnectionObject<IServerConnection>(serverInfo);
            var client = ConnectionFactory.ConnectionObject<IClientConnection>(ConnectionFactory.ConnectionInfoObject(serverInfo.Uri, InstanceBehaviour.Client, "client"));
            server.Start();
            client.Connect();
            Assert.True(SpinWait.SpinUntil(() => server.IsConnected, 30000));
            return (server, client);
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using NORVOLOR.Remote.Controls;
using NORVOLOR.Remote.DataStream;
using Xunit;

namespace NORVOLOR.Controls.Tests
{
    /// <summary>
    /// The remote control stream: a control's bitmap reaches the client of the WCF session whole
    /// and in order.
    /// </summary>
    public class RemoteStreamTests
    {
        [Fact]
        public void BitmapWrittenByTheServiceReachesTheClientOfTheSession()
        {
            int port;
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var address = new Uri($"net.tcp://localhost:{port}/RemoteWpfControl");
            var host = new ServiceHost(typeof(BitmapStreamService), address);
            host.AddServiceEndpoint(typeof(IRemoteWpfControl), new NetTcpBinding(SecurityMode.None), string.Empty);
            host.Open();
            try
            {
                var client = new Client();
                var binding = new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = 1 << 20 };
                var factory = new DuplexChannelFactory<IRemoteWpfControl>(new InstanceContext(client), binding, new EndpointAddress(address));
                var channel = factory.CreateChannel();
                var id = Guid.NewGuid();
                channel.SetRenderDetails(id, 3, 2, unchecked((int)0xFF102030));

                Assert.True(client.Blocks.TryTake(out var block, TimeSpan.FromSeconds(20)));
                var reader = new BinaryReader(new MemoryStream(block));
                Assert.Equal(id, new Guid(reader.ReadBytes(16)));
                Assert.Equal(new[] { 3, 2, 12 }, new[] { reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32() });
                var pixels = reader.ReadBytes(24);
                Assert.Equal(new byte[] { 0x30, 0x20, 0x10, 0xFF }, pixels.Skip(20).ToArray());
                ((IClientChannel)channel).Abort();
                factory.Abort();
            }
            finally
            {
                host.Abort();
            }
        }

        private sealed class Client : IRemoteWpfControlCallback
        {
            public BlockingCollection<byte[]> Blocks { get; } = new BlockingCollection<byte[]>();

            public void OnData(byte[] data) => Blocks.Add(data);

            public void OnStreamClosed()
            {
            }
        }

        [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Reentrant, UseSynchronizationContext = false)]
        private sealed class BitmapStreamService : DataStreamServiceBase<IRemoteWpfControlCallback>, IRemoteWpfControl
        {
            public void SetRenderDetails(Guid controlId, double width, double height, int background)
            {
                var data = new BitmapData(controlId, (int)width, (int)height, (int)width * 4);
                var pixels = data.GetPixels();
                for (int i = 0; i < pixels.Length; i += 4)
                {
                    pixels[i] = (byte)background;
                    pixels[i + 1] = (byte)(background >> 8);
                    pixels[i + 2] = (byte)(background >> 16);
                    pixels[i + 3] = (byte)(background >> 24);
                }
                WriteData(data.Write);
            }

            public void OnCustomEvent(Guid controlId, string descriptor, byte[] payload) { }
            public void OnMouseCaptured(Guid controlId, RemoteMouseEvent mouseEvent) { }
            public void OnMouseCaptureLost(Guid controlId, RemoteMouseEvent mouseEvent) { }
            public void OnMouseDown(Guid controlId, RemoteMouseButtonEvent mouseEvent) { }
            public void OnMouseEnter(Guid controlId, RemoteMouseEvent mouseEvent) { }
            public void OnMouseLeave(Guid controlId, RemoteMouseEvent mouseEvent) { }
            public void OnMouseLeftButtonDown(Guid controlId, RemoteMouseButtonEvent mouseEvent) { }
            public void OnMouseLeftButtonUp(Guid controlId, RemoteMouseButtonEvent mouseEvent) { }
            public void OnMouseMove(Guid controlId, RemoteMouseEvent mouseEvent) { }
            public void OnMouseUp(Guid controlId, RemoteMouseButtonEvent mouseEvent) { }
            public void OnMouseWheel(Guid controlId, RemoteMouseWheelEvent mouseEvent) { }
        }
    }
}

// Stand-in for the instrument's data stream (the service DbmmTcpConsumer reads), a device that
// can't be had here. It takes the one-line handshake of 007's consumers and then streams to each
// consumer the bytes its host sends, as the device streams what its detector produces.
namespace NORVOLOR.Instrument.Saturn
{
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Sockets;

    /// <summary>
    /// The instrument's data-stream service.
    /// </summary>
    public class DataStreamServer : InstrumentServer
    {
        private readonly List<NetworkStream> consumers = new List<NetworkStream>();

        /// <summary>
        /// Streams <paramref name="data"/> to every consumer that has completed its handshake.
        /// </summary>
        public void Send(byte[] data)
        {
            lock (consumers)
            {
                foreach (var consumer in consumers)
                {
                    consumer.Write(data, 0, data.Length);
                }
            }
        }

        /// <summary>
        /// Reads the consumer's id line, acknowledges it with a line of its own, and keeps the
        /// consumer until it closes the connection.
        /// </summary>
        protected override void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            var clientId = new StreamReader(stream).ReadLine();
            lock (consumers)
            {
                var writer = new StreamWriter(stream);
                writer.WriteLine(clientId);
                writer.Flush();
                consumers.Add(stream);
            }

            try
            {
                while (stream.ReadByte() >= 0)
                {
                }
            }
            finally
            {
                lock (consumers)
                {
                    consumers.Remove(stream);
                }
            }
        }
    }
}

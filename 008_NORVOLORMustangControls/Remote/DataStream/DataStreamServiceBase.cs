using System;
using System.IO;
using System.ServiceModel;
using log4net;

namespace NORVOLOR.Remote.DataStream
{
    /// <summary>
    /// The client's side of a data stream: each block of data written by the service arrives in
    /// one call, in order; the end of the stream is told once.
    /// </summary>
    [ServiceContract]
    public interface IDataStreamCallback
    {
        /// <summary>One block of data.</summary>
        [OperationContract(IsOneWay = true)]
        void OnData(byte[] data);

        /// <summary>The service has closed the stream.</summary>
        [OperationContract(IsOneWay = true)]
        void OnStreamClosed();
    }

    /// <summary>
    /// A per-session WCF service that streams data to its client through the session's callback
    /// channel (the service contract's callback contract is <see cref="IDataStreamCallback"/>;
    /// <typeparamref name="TCallback"/> is the client's contract derived from it). A client that
    /// can't be reached ends the stream.
    /// </summary>
    public abstract class DataStreamServiceBase<TCallback> : IDisposable where TCallback : IDataStreamCallback
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DataStreamServiceBase<TCallback>));
        private IDataStreamCallback callback;

        /// <summary>Initializes the stream to the client of the current WCF call.</summary>
        protected DataStreamServiceBase()
        {
            callback = OperationContext.Current?.GetCallbackChannel<IDataStreamCallback>();
        }

        /// <summary>Gets the object that writing and disposing lock on.</summary>
        protected object SyncObject { get; } = new object();

        /// <summary>Writes one block of data, made by the given writer, to the client.</summary>
        protected void WriteData(Action<Stream> write)
        {
            byte[] data;
            using (var stream = new MemoryStream())
            {
                write(stream);
                data = stream.ToArray();
            }

            lock (SyncObject)
            {
                var client = callback;
                if (client == null)
                {
                    return;
                }

                try
                {
                    client.OnData(data);
                }
                catch (Exception e) when (e is CommunicationException || e is TimeoutException || e is ObjectDisposedException)
                {
                    Log.Debug("Client of the data stream is gone.", e);
                    Dispose();
                }
            }
        }

        /// <summary>The source of the data has gone: tells the client and ends the stream.</summary>
        protected void OnServerDisposed()
        {
            lock (SyncObject)
            {
                try
                {
                    callback?.OnStreamClosed();
                }
                catch (Exception e) when (e is CommunicationException || e is TimeoutException || e is ObjectDisposedException)
                {
                    Log.Debug("Client of the data stream is gone.", e);
                }

                Dispose();
            }
        }

        /// <summary>Ends the stream; WCF calls this when the session ends.</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Ends the stream: nothing more is written to the client.</summary>
        protected virtual void Dispose(bool disposing)
        {
            callback = null;
        }
    }
}

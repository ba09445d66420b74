/*
 * Abstract base for a point-to-point link whose byte stream, connection test and start-up come
 * from subclasses; it adds session restarts and a ping echo check on top. Connect and Start first
 * cancel the current CancellationTokenSource through the virtual Disconnect or Stop, then install
 * a fresh one before calling StartClient or StartServer. Ping waits for IsConnected and then
 * either starts a server task that reads one Int64 and writes it back, or, as a client, writes a
 * tick value and waits for the same value to return. PingTask is shared by the server echo task,
 * the client's pending read and Dispose, and listeningForPing makes Status report NotAvailable
 * while the server is blocked reading.
 */
using log4net;
using log4net.Util;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication
{
    public abstract partial class Connection : IServerConnection, IClientConnection
    {
        /// <summary>
        /// Total budget for one client ping, counted from just before the write, so every retry in
        /// SendPing's loop only gets what is left of it.
        /// </summary>
        protected const short CONNECTION_TIMEOUT_MS = 4000;
        protected const short CONNECTION_LONGTIMEOUT_MS = 2 * 4000;

        private static readonly ILog Log = LogManager.GetLogger(typeof(Connection));
        /// <summary>
        /// Makes the body of Dispose(bool) run once, even if Dispose is called repeatedly.
        /// </summary>
        private bool disposedValue;
        /// <summary>
        /// True only while the server ping task is blocked in ReadInt64. Status checks it before
        /// IsConnected.
        /// </summary>
        private bool listeningForPing;

        public abstract bool IsConnected { get; }

        protected abstract void StartClient(Uri uri);

        protected abstract void StartServer(Uri uri);

        public abstract Stream CommunicationStream { get; }

        protected Connection(ConnectionInfo connectionInfo)
        {
            ConnectionInfo = connectionInfo;
            // Replaced by Connect and Start, so this first source only serves Disconnect, Stop,
            // Ping or Dispose called before either of them.
            CancellationTokenSource = new CancellationTokenSource();
        }

        protected CancellationTokenSource CancellationTokenSource { get; private set; }

        /// <summary>
        /// Cancelling first lets a pending client Wait end. The ping task then gets up to 200 ms,
        /// because Task.Dispose throws on a task that has not finished. The source goes last
        /// because the task's token belongs to it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    const string DISPOSAL_ERROR = "Error when disposing Connection object";

                    Suppress<Exception>(
                        () => CancellationTokenSource?.Cancel(),
                        DISPOSAL_ERROR);

                    Suppress<Exception>(
                        () => PingTask?.Wait(200),
                        DISPOSAL_ERROR);

                    Suppress<Exception>(
                        () => PingTask?.Dispose(),
                        DISPOSAL_ERROR);

                    CancellationTokenSource?.Dispose();
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// Returns as soon as the task is queued, without waiting for a ping to arrive. Each call
        /// handles exactly one ping: it reads one Int64 and echoes the same value.
        /// </summary>
        private void ListenForPing()
        {
            Log.DebugExt(() => $"SERVER: Starting **RECEIVE** ping task from {ConnectionInfo.Uri}");

            PingTask = Task.Run(
                () =>
                {
                    Log.DebugExt(() => $"SERVER: Ping task started {ConnectionInfo.Uri}");
                    long serverPing;
                    // leaveOpen is true so that disposing the reader or the writer leaves
                    // CommunicationStream open for later traffic.
                    using (var reader = new BinaryReader(CommunicationStream, Encoding.Unicode, true))
                    {
                        listeningForPing = true;
                        Log.DebugExt(() => $"SERVER: Ready to receive ping from {ConnectionInfo.Uri}");
                        try
                        {
                            serverPing = reader.ReadInt64();
                        }
                        finally
                        {
                            // Reset in finally so that a failed or closed read does not leave
                            // Status stuck at NotAvailable.
                            listeningForPing = false;
                        }
                        Log.DebugExt(() => $"SERVER: Received ping: {serverPing}, from {ConnectionInfo.Uri}");
                    }

                    using (var writer = new BinaryWriter(CommunicationStream, Encoding.Unicode, true))
                    {
                        Log.DebugExt(() => $"SERVER: Ping received, sending response to {ConnectionInfo.Uri}");
                        writer.Write(serverPing);
                        writer.Flush();
                    }
                }, CancellationTokenSource.Token);
        }

        /// <summary>
        /// Holds either the server's plain echo Task or the client's Task&lt;long&gt; read.
        /// SendPing casts it to Task&lt;long&gt;.
        /// </summary>
        public Task PingTask { get; private set; }

        protected void RaiseConnected()
        {
            Connected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns true only when the value read back equals the value written within
        /// CONNECTION_TIMEOUT_MS. A timeout, a cancellation or a faulted read gives false.
        /// </summary>
        private bool SendPing()
        {
            Log.DebugExt(() => $"CLIENT: Starting __SEND__ ping task from {ConnectionInfo.Uri}");

            var pingWatch = new Stopwatch();
            long clientPing;
            // The current tick count serves as a ping identity, so a late echo of an earlier ping
            // carries a different value and is skipped.
            clientPing = DateTime.Now.Ticks;

            pingWatch.Start();
            long? response = null;
            using (var writer = new BinaryWriter(CommunicationStream, Encoding.Unicode, true))
            {
                Log.DebugExt(() => $"CLIENT: Ping sent to {ConnectionInfo.Uri}");

                writer.Write(clientPing);
                writer.Flush();
            }

            try
            {
                // A read still waiting from an earlier ping that timed out is kept rather than
                // raced by a second reader, and the late echoes of earlier pings are skipped
                // until this ping's echo comes or the time runs out.
                do
                {
                    if (PingTask == null || PingTask.IsCompleted)
                    {
                        PingTask = Task.Run(
                            () =>
                            {
                                Log.DebugExt(() => $"CLIENT: Waiting response from {ConnectionInfo.Uri}");
                                using (var reader = new BinaryReader(CommunicationStream, Encoding.Unicode, true))
                                {
                                    return reader.ReadInt64();
                                }
                            });
                    }

                    // Wait returns false on timeout without throwing, so in that case response
                    // keeps its last value and the ping fails.
                    if (!PingTask.Wait(Math.Max(0, CONNECTION_TIMEOUT_MS - (int)pingWatch.ElapsedMilliseconds), CancellationTokenSource.Token))
                    {
                        break;
                    }

                    // If the read faulted, Result throws AggregateException, which the second
                    // catch turns into false.
                    response = ((Task<long>)PingTask).Result;
                }
                while (response != clientPing);
            }
            catch (OperationCanceledException)
            {
                Log.DebugExt(() => $"CLIENT: Ping cancelled for {ConnectionInfo.Uri}");
                return false;
            }
            catch (AggregateException)
            {
                Log.DebugExt(() => $"CLIENT: Ping failed while waiting for the response from {ConnectionInfo.Uri}");
                return false;
            }

            pingWatch.Stop();

            Log.DebugExt(() => $"CLIENT: Ping round-trip time(ms) {pingWatch.ElapsedMilliseconds}");

            if (Log.IsDebugEnabled)
            {
                // A null response means the first wait already timed out. A value that is present
                // but different means the time ran out after only stale echoes arrived.
                if (!response.HasValue)
                {
                    Log.Debug($"CLIENT: Response timeout from {ConnectionInfo.Uri}");
                }
                else
                {
                    if (response == clientPing)
                    {
                        Log.Debug($"CLIENT: Correct response received from {ConnectionInfo.Uri}");
                    }
                    else
                    {
                        Log.Debug($"CLIENT: Received response differs from delivered, Sent: {clientPing} Received: {response}, from {ConnectionInfo.Uri}");
                    }
                }
            }

            return response == clientPing;
        }

        public void Connect()
        {
            // Going through the virtual Disconnect lets subclasses tear down the old link before
            // the new token source exists.
            Disconnect();

            CancellationTokenSource = new CancellationTokenSource();
            StartClient(ConnectionInfo.Uri);
        }

        public virtual void Disconnect()
        {
            CancellationTokenSource?.Cancel();
        }

        public ConnectionInfo ConnectionInfo { get; }

        /// <summary>
        /// Worst case for a client is about 8 s: up to 4000 ms for IsConnected plus up to
        /// CONNECTION_TIMEOUT_MS in SendPing. A server returns true once its listen task is queued,
        /// not when an echo has been sent. Any other InstanceBehaviour returns false.
        /// </summary>
        public bool Ping()
        {
            const int MaxPingDelay = 4000;
            if (SpinWait.SpinUntil(() => IsConnected, MaxPingDelay))
            {
                switch (ConnectionInfo.InstanceBehaviour)
                {
                    case InstanceBehaviour.Server:
                        ListenForPing();
                        return true;
                    case InstanceBehaviour.Client:
                        return SendPing();
                }
            }
            return false;
        }

        public ConnectionStatus Status
        {
            get
            {
                // A server blocked on a ping read reports NotAvailable even while the link is
                // connected.
                if (listeningForPing)
                {
                    return ConnectionStatus.NotAvailable;
                }
                else if (IsConnected)
                {
                    return ConnectionStatus.Connected;
                }
                else
                {
                    return ConnectionStatus.Disconnected;
                }
            }
        }

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region IServerConnection

        public event EventHandler<EventArgs> Connected;

        public void Start()
        {
            // Same order as Connect: cancel through the virtual Stop, then create the new token
            // source, then start the server.
            Stop();

            CancellationTokenSource = new CancellationTokenSource();
            StartServer(ConnectionInfo.Uri);
        }

        public virtual void Stop()
        {
            CancellationTokenSource?.Cancel();
        }

        #endregion
    }
}

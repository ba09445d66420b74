/*
 * Per-session WCF endpoint that connects a remote client to the process-wide
 * RemoteWpfControlServer. Each session instance subscribes to the shared server in its
 * constructor. Input calls from the client, such as mouse events, custom events and render size,
 * are passed to the server. Each DataChanged the server raises is streamed back to this session's
 * client through the base WriteData. Disposal removes the event handlers under the base SyncObject
 * lock.
 */
using System;
using System.ServiceModel;
using NORVOLOR.Mustang.Common;
using NORVOLOR.Remote.Controls;
using NORVOLOR.Remote.DataStream;

namespace NORVOLOR.Mustang.Controls.Remote
{
    /// <summary>
    /// WCF creates one instance per client session. Reentrant lets calls enter while this instance
    /// waits on an outgoing callback. With UseSynchronizationContext false, calls are not
    /// marshalled to a UI context, so the handlers here may run on any thread.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession,
        ConcurrencyMode = ConcurrencyMode.Reentrant, UseSynchronizationContext = false)]
    public sealed class RemoteWpfControlService : DataStreamServiceBase<IRemoteWpfControlCallback>, IRemoteWpfControl
    {
        /// <summary>
        /// This is a shared singleton, so every live session subscribes to the same server events.
        /// </summary>
        private readonly RemoteWpfControlServer server;
        private bool disposed;


        public RemoteWpfControlService()
        {
            server = RemoteWpfControlServer.Instance;
            server.DataChanged += OnServerDataChanged;
            server.Disposed += OnServerDisposed;
        }


        #region IRemoteWpfControl Members

        /// <summary>
        /// Each interface member hands its arguments to the server unchanged; controlId and payload
        /// are not checked here.
        /// </summary>
        void IRemoteWpfControl.OnCustomEvent(Guid controlId, string descriptor, byte[] payload)
        {
            this.server.OnCustomEvent(controlId, descriptor, payload);
        }
        void IRemoteWpfControl.OnMouseCaptured(Guid controlId, RemoteMouseEvent mouseEvent)
        {
            this.server.OnMouseCaptured(controlId, mouseEvent);
        }
        void IRemoteWpfControl.OnMouseCaptureLost(Guid controlId, RemoteMouseEvent mouseEvent)
        {
            this.server.OnMouseCaptureLost(controlId, mouseEvent);
        }
        void IRemoteWpfControl.OnMouseDown(Guid controlId, RemoteMouseButtonEvent mouseEvent)
        {
            this.server.OnMouseDown(controlId, mouseEvent);
        }
        void IRemoteWpfControl.OnMouseEnter(Guid controlId, RemoteMouseEvent mouseEvent)
        {
            this.server.OnMouseEnter(controlId, mouseEvent);
        }
        void IRemoteWpfControl.OnMouseLeave(Guid controlId, RemoteMouseEvent mouseEvent)
        {
            this.server.OnMouseLeave(controlId, mouseEvent);
        }
        void IRemoteWpfControl.OnMouseLeftButtonDown(Guid controlId, RemoteMouseButtonEvent mouseEvent)
        {
            this.server.OnMouseLeftButtonDown(controlId, mouseEvent);
        }
        void IRemoteWpfControl.OnMouseLeftButtonUp(Guid controlId, RemoteMouseButtonEvent mouseEvent)
        {
            this.server.OnMouseLeftButtonUp(controlId, mouseEvent);
        }
        void IRemoteWpfControl.OnMouseMove(Guid controlId, RemoteMouseEvent mouseEvent)
        {
            this.server.OnMouseMove(controlId, mouseEvent);
        }
        void IRemoteWpfControl.OnMouseUp(Guid controlId, RemoteMouseButtonEvent mouseEvent)
        {
            this.server.OnMouseUp(controlId, mouseEvent);
        }
        void IRemoteWpfControl.OnMouseWheel(Guid controlId, RemoteMouseWheelEvent mouseEvent)
        {
            this.server.OnMouseWheel(controlId, mouseEvent);
        }

        void IRemoteWpfControl.SetRenderDetails(Guid controlId, double width, double height, int background)
        {
            this.server.SetRenderDetails(controlId, width, height, background);
        }

        #endregion


        #region Overrides of DataStreamServiceBase<IRemoteWpfControlCallback>

        /// <summary>
        /// A second call returns early. Unsubscribing is needed because the server outlives
        /// sessions, and its events would otherwise keep this instance reachable and keep sending
        /// it data. With disposing false the handlers stay attached, but the flag and the base are
        /// still set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            lock (SyncObject)
            {
                if (this.disposed)
                {
                    return;
                }

                if (disposing)
                {
                    this.server.DataChanged -= OnServerDataChanged;
                    this.server.Disposed -= OnServerDisposed;
                }

                this.disposed = true;
                base.Dispose(disposing);
            }
        }

        #endregion


        /// <summary>
        /// Passes the changed bitmap's Write method to WriteData as a delegate, so BitmapData does
        /// its own serialization.
        /// </summary>
        private void OnServerDataChanged(object sender, EventArgs<BitmapData> eventArgs)
        {
            WriteData(eventArgs.Value.Write);
        }

        private void OnServerDisposed(object sender, EventArgs e)
        {
            OnServerDisposed();
        }
    }
}

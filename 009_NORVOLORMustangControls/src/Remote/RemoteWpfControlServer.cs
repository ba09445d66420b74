/*
 * A single instance hosts a net.tcp service on localhost and connects remote clients to registered
 * WPF controls by their Id. Each incoming mouse or custom event is queued on its control's
 * Dispatcher, and it also pushes a render request into a subject. RedrawRequested events from the
 * controls push requests into the same subject. The subject's requests are buffered for 100 ms on
 * one event-loop thread and merged into a single request. Each control in the merged request is
 * then laid out at its requested size on its dispatcher, drawn into a cached RenderTargetBitmap
 * and copied into a cached BitmapData. DataChanged is raised back on the event-loop thread.
 * Dispose stops this pipeline before it closes the host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.ServiceModel;
using System.Windows.Threading;

using log4net;

using NORVOLOR.Remote.Controls;

using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.Utilities;
using Color = System.Windows.Media.Color;

namespace NORVOLOR.Mustang.Controls.Remote
{
    public sealed class RemoteWpfControlServer : IDisposable
    {
        /// <summary>
        /// The length of the buffer window, so merged render batches arrive at most about ten times
        /// a second.
        /// </summary>
        private const int UpdateIntervalMilliseconds = 100;
        private static readonly ILog Log = LogManager.GetLogger(typeof(RemoteWpfControlServer));
        /// <summary>
        /// Locked only by Dispose, so teardown runs once even when it is called concurrently.
        /// </summary>
        private readonly object syncObject;
        private readonly Dictionary<Guid, IRemoteWpfEventConsumer> controls;
        /// <summary>
        /// Per-control caches, reused while the control's pixel size stays the same, so that a
        /// steady size does not allocate a new bitmap or buffer for each frame.
        /// </summary>
        private readonly Dictionary<Guid, RenderTargetBitmap> bitmaps;
        private readonly Dictionary<Guid, BitmapData> renders;
        /// <summary>
        /// A single thread runs the buffer timer, the batch handler and the raising of DataChanged,
        /// so subscribers get frames one at a time.
        /// </summary>
        private readonly EventLoopScheduler scheduler;
        private readonly ServiceHost serviceHost;
        private readonly Subject<RenderRequest> sendBitmaps;
        private readonly IDisposable sendBitmapsSubscription;
        private bool disposed;

        private RemoteWpfControlServer()
        {
            syncObject = new object();
            controls = new Dictionary<Guid, IRemoteWpfEventConsumer>();
            bitmaps = new Dictionary<Guid, RenderTargetBitmap>();
            renders = new Dictionary<Guid, BitmapData>();
            scheduler = new EventLoopScheduler();

            // Render requests are gathered for an update interval, each control once, and then
            // rendered and sent.
            sendBitmaps = new Subject<RenderRequest>();
            // Rx time-based Buffer also emits empty lists for idle windows, and Aggregate without
            // a seed throws on an empty list, so the Where filter is required.
            sendBitmapsSubscription = sendBitmaps
                .Buffer(TimeSpan.FromMilliseconds(UpdateIntervalMilliseconds), scheduler)
                .Where(requests => requests.Count > 0)
                .Select(requests => requests.Aggregate(RenderRequest.Accumulate))
                .Subscribe(SendBitmaps);

            // The service for remote clients, on this machine, at the port of the settings.
            var address = new Uri($"net.tcp://localhost:{RemoteWpfControlSettings.Default.Port}/RemoteWpfControl");
            serviceHost = new ServiceHost(typeof(RemoteWpfControlService), address);
            serviceHost.AddServiceEndpoint(typeof(IRemoteWpfControl), GetStandardTcpBinding(), string.Empty);
            // Opening in the constructor means that a failure, for example when the port is taken,
            // surfaces when Instance is first initialised.
            serviceHost.Open();
        }

        /// <summary>
        /// The only instance is built on first use of the type, and that also opens the service.
        /// </summary>
        public static RemoteWpfControlServer Instance { get; } = new RemoteWpfControlServer();

        public event EventHandler Disposed;

        public event EventHandler<EventArgs<BitmapData>> DataChanged;

        /// <summary>
        /// A null control throws; an Id that is already registered is overwritten in the
        /// dictionary.
        /// </summary>
        public void RegisterControl(IRemoteWpfEventConsumer control)
        {
            if (control == null)
            {
                throw new ArgumentNullException(nameof(control));
            }

            controls[control.Id] = control;
            control.RedrawRequested += OnRedrawRequested;

            // Size.IsEmpty is true only for Size.Empty, so a 0x0 size still reaches SendBitmap,
            // which returns early on zero dimensions.
            if (!control.RequestedSize.IsEmpty)
            {
                SendBitmap(control);
            }
        }

        public void DeregisterControl(IRemoteWpfEventConsumer control)
        {
            if (control == null)
            {
                throw new ArgumentNullException(nameof(control));
            }

            // The handler is detached only when the Id was registered; the cached bitmap and pixel
            // buffer for that Id stay in their dictionaries.
            if (controls.Remove(control.Id))
            {
                control.RedrawRequested -= OnRedrawRequested;
            }
        }

        /// <summary>
        /// The subscription is torn down before the subject, so no batch is handled during
        /// teardown; each later step that can fail is logged and does not stop the others.
        /// </summary>
        public void Dispose()
        {
            lock (syncObject)
            {
                if (!disposed)
                {
                    sendBitmapsSubscription.Dispose();
                    sendBitmaps.Dispose();

                    try
                    {
                        scheduler.Dispose();
                    }
                    catch (Exception e)
                    {
                        Log.Debug(e.Message);
                    }

                    try
                    {
                        Disposed?.Invoke(this, EventArgs.Empty);
                    }
                    catch (Exception e)
                    {
                        Log.Error(e.Message);
                    }

                    try
                    {
                        serviceHost.Close();
                    }
                    catch (Exception e)
                    {
                        Log.Debug(e.Message);
                    }

                    // This is set only after every step has run, so a second call does nothing.
                    disposed = true;
                }
            }
        }

        public void OnCustomEvent(Guid controlId, string descriptor, byte[] payload)
        {
            if (disposed)
            {
                return;
            }

            if (controls.TryGetValue(controlId, out var eventTarget))
            {
                // The event is queued on the control's dispatcher before the render request is
                // pushed. The render later goes through that same dispatcher after the buffer
                // delay, so it sees the event's effect.
                eventTarget.Dispatcher.BeginInvoke(() => eventTarget.OnCustomEvent(descriptor, payload));
                sendBitmaps.OnNext(new RenderRequest(controlId));
            }
        }

        public void OnMouseDown(Guid controlId, RemoteMouseButtonEvent mouseEvent)
        {
            if (disposed)
            {
                return;
            }

            if (controls.TryGetValue(controlId, out var eventTarget))
            {
                // The same pattern applies to every mouse forwarder below: skip when disposed or
                // unknown, dispatch the event, then request a render.
                eventTarget.Dispatcher.BeginInvoke(() => eventTarget.OnRemoteMouseDown(mouseEvent));
                sendBitmaps.OnNext(new RenderRequest(controlId));
            }
        }

        public void OnMouseLeftButtonDown(Guid controlId, RemoteMouseButtonEvent mouseEvent)
        {
            if (disposed)
            {
                return;
            }

            if (controls.TryGetValue(controlId, out var eventTarget))
            {
                eventTarget.Dispatcher.BeginInvoke(() => eventTarget.OnRemoteMouseLeftButtonDown(mouseEvent));
                sendBitmaps.OnNext(new RenderRequest(controlId));
            }
        }

        public void OnMouseEnter(Guid controlId, RemoteMouseEvent mouseEvent)
        {
            if (disposed)
            {
                return;
            }

            if (controls.TryGetValue(controlId, out var eventTarget))
            {
                eventTarget.Dispatcher.BeginInvoke(() => eventTarget.OnRemoteMouseEnter(mouseEvent));
                sendBitmaps.OnNext(new RenderRequest(controlId));
            }
        }

        public void OnMouseLeave(Guid controlId, RemoteMouseEvent mouseEvent)
        {
            if (disposed)
            {
                return;
            }

            if (controls.TryGetValue(controlId, out var eventTarget))
            {
                eventTarget.Dispatcher.BeginInvoke(() => eventTarget.OnRemoteMouseLeave(mouseEvent));
                sendBitmaps.OnNext(new RenderRequest(controlId));
            }
        }

        public void OnMouseMove(Guid controlId, RemoteMouseEvent mouseEvent)
        {
            if (disposed)
            {
                return;
            }

            if (controls.TryGetValue(controlId, out var eventTarget))
            {
                eventTarget.Dispatcher.BeginInvoke(() => eventTarget.OnRemoteMouseMove(mouseEvent));
                sendBitmaps.OnNext(new RenderRequest(controlId));
            }
        }

        public void OnMouseUp(Guid controlId, RemoteMouseButtonEvent mouseEvent)
        {
            if (disposed)
            {
                return;
            }

            if (controls.TryGetValue(controlId, out var eventTarget))
            {
                eventTarget.Dispatcher.BeginInvoke(() => eventTarget.OnRemoteMouseUp(mouseEvent));
                sendBitmaps.OnNext(new RenderRequest(controlId));
            }
        }

        public void OnMouseLeftButtonUp(Guid controlId, RemoteMouseButtonEvent mouseEvent)
        {
            if (disposed)
            {
                return;
            }

            if (controls.TryGetValue(controlId, out var eventTarget))
            {
                eventTarget.Dispatcher.BeginInvoke(() => eventTarget.OnRemoteMouseLeftButtonUp(mouseEvent));
                sendBitmaps.OnNext(new RenderRequest(controlId));
            }
        }

        public void OnMouseWheel(Guid controlId, RemoteMouseWheelEvent mouseEvent)
        {
            if (disposed)
            {
                return;
            }

            if (controls.TryGetValue(controlId, out var eventTarget))
            {
                eventTarget.Dispatcher.BeginInvoke(() => eventTarget.OnRemoteMouseWheel(mouseEvent));
                sendBitmaps.OnNext(new RenderRequest(controlId));
            }
        }

        public void OnMouseCaptured(Guid controlId, RemoteMouseEvent mouseEvent)
        {
            if (disposed)
            {
                return;
            }

            if (controls.TryGetValue(controlId, out var eventTarget))
            {
                eventTarget.Dispatcher.BeginInvoke(() => eventTarget.OnRemoteMouseCaptured(mouseEvent));
                sendBitmaps.OnNext(new RenderRequest(controlId));
            }
        }

        public void OnMouseCaptureLost(Guid controlId, RemoteMouseEvent mouseEvent)
        {
            if (disposed)
            {
                return;
            }

            if (controls.TryGetValue(controlId, out var eventTarget))
            {
                eventTarget.Dispatcher.BeginInvoke(() => eventTarget.OnRemoteMouseCaptureLost(mouseEvent));
                sendBitmaps.OnNext(new RenderRequest(controlId));
            }
        }

        /// <summary>
        /// Size and background are applied together on the dispatcher. The render request follows,
        /// so the next frame uses the new values.
        /// </summary>
        public void SetRenderDetails(Guid controlId, double width, double height, int background)
        {
            if (disposed)
            {
                return;
            }

            if (controls.TryGetValue(controlId, out var eventTarget))
            {
                eventTarget.Dispatcher.BeginInvoke(() =>
                {
                    eventTarget.Background = new SolidColorBrush(MediaColorExtensions.FromArgb(background));
                    eventTarget.RequestedSize = new Size(width, height);
                });

                sendBitmaps.OnNext(new RenderRequest(controlId));
            }
        }

        private static NetTcpBinding GetStandardTcpBinding()
        {
            // No transport security. The receive timeout of TimeSpan.MaxValue keeps idle client
            // sessions open. Incoming messages are limited to 262144 bytes (256 KiB).
            return new NetTcpBinding(SecurityMode.None)
            {
                ReceiveTimeout = TimeSpan.MaxValue,
                MaxReceivedMessageSize = 262144
            };
        }

        private void OnRedrawRequested(object sender, EventArgs e)
        {
            // The sender must implement IRemoteWpfEventConsumer, or the cast throws. Ids that are
            // no longer registered are ignored.
            var eventTarget = (IRemoteWpfEventConsumer)sender;
            if (controls.ContainsKey(eventTarget.Id))
            {
                sendBitmaps.OnNext(new RenderRequest(eventTarget.Id));
            }
        }

        private void SendBitmaps(RenderRequest request)
        {
            // A merged request enumerates control Ids; any Id deregistered during the buffer
            // window is skipped.
            foreach (var id in request)
            {
                if (controls.TryGetValue(id, out var control))
                {
                    SendBitmap(control);
                }
            }
        }

        private RenderTargetBitmap GetRenderTargetBitmap(Guid id, int width, int height)
        {
            // At 96 dpi a RenderTargetBitmap's Width and Height in device-independent units equal
            // its pixel size, so comparing them to the int sizes is valid; for example, an 800x600
            // bitmap reports Width 800.
            if (!bitmaps.TryGetValue(id, out var renderTargetBitmap) ||
                renderTargetBitmap.Width != width ||
                renderTargetBitmap.Height != height)
            {
                renderTargetBitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                RenderOptions.SetBitmapScalingMode(renderTargetBitmap, BitmapScalingMode.LowQuality);

                bitmaps[id] = renderTargetBitmap;
            }

            return renderTargetBitmap;
        }

        private BitmapData GetBitmapData(Guid id, int width, int height)
        {
            if (!renders.TryGetValue(id, out var data) ||
                data.SourceRect.Width != width ||
                data.SourceRect.Height != height)
            {
                // Pbgra32 uses four bytes per pixel, so a row 800 pixels wide has a stride of 3200
                // bytes.
                var stride = width * 4;
                data = new BitmapData(id, width, height, stride);
                renders[id] = data;
            }

            return data;
        }

        private unsafe void SendBitmap(IRemoteWpfEventConsumer control)
        {
            // Without subscribers, no layout or rendering work is done.
            if (disposed || DataChanged == null)
            {
                return;
            }

            // This check throws on the caller's thread, before anything is queued.
            if (!(control is FrameworkElement element))
            {
                throw new ArgumentException("Expected control to be derived from FrameworkElement.", nameof(control));
            }

            control.Dispatcher.BeginInvoke(() =>
            {
                // Checked again because Dispose or the last unsubscribe can happen between
                // queueing and running.
                if (disposed || DataChanged == null)
                {
                    return;
                }

                // The size is truncated, so 99.7 becomes 99 and any size below one becomes 0,
                // which skips the frame.
                var ww = (int)control.RequestedSize.Width;
                var hh = (int)control.RequestedSize.Height;

                if (ww == 0 || hh == 0)
                {
                    return;
                }

                BitmapData data = null;

                try
                {
                    if (element.Parent is System.Windows.Controls.Decorator draggingDecorator)
                    {
                        // The element is removed from a Decorator parent before layout. Afterwards
                        // Parent is no longer that decorator, so later frames skip this step.
                        draggingDecorator.Child = null;
                    }

                    element.Width = ww;
                    element.Height = hh;

                    var bounds = new Rect(0.0, 0.0, ww, hh);
                    // Measure, Arrange and UpdateLayout force a synchronous layout at exactly the
                    // requested size before drawing.
                    element.Measure(control.RequestedSize);
                    element.Arrange(bounds);
                    element.UpdateLayout();

                    var dv = new DrawingVisual();

                    RenderTargetBitmap bitmap;

                    using (var dc = dv.RenderOpen())
                    {
                        // Painting a VisualBrush of the element into a DrawingVisual captures the
                        // element's current look at the bounds size.
                        dc.DrawRectangle(new VisualBrush(element), null, bounds);
                    }

                    bitmap = GetRenderTargetBitmap(control.Id, ww, hh);
                    // Clear is needed because the bitmap is reused; otherwise pixels from the
                    // previous frame would remain under transparent areas.
                    bitmap.Clear();
                    bitmap.Render(dv);

                    data = GetBitmapData(control.Id, ww, hh);
                    var pixels = data.GetPixels();

                    // Pinning the managed array stops the garbage collector from moving it while
                    // CopyPixels writes through the raw pointer.
                    fixed (byte* p = pixels)
                    {
                        bitmap.CopyPixels(data.SourceRect, new IntPtr(p), pixels.Length, data.Stride);
                    }
                }
                catch (Exception e)
                {
                    // Any layout or render failure is logged and the frame is dropped, with no
                    // DataChanged raised.
                    Log.Error("Failed to render visual to bitmap.", e);
                    return;
                }

                // Raising the event on the scheduler keeps slow subscribers off the UI thread.
                // Subscribers receive the cached BitmapData, the same instance that later frames
                // of the same size write into.
                scheduler.Schedule(() =>
                {
                    try
                    {
                        DataChanged?.Invoke(this, new EventArgs<BitmapData>(data));
                    }
                    catch (Exception e)
                    {
                        Log.Error("Error sending bitmap to client.", e);
                    }
                });
            });
        }
    }
}

/*
 * A spectrum viewer driven from a remote client: it takes forwarded mouse events and named
 * commands, and it raises RedrawRequested whenever its displayed spectra change, so that a
 * listener can render it again. Each mouse call is passed to the current InteractionTool. The
 * change overrides move the property and data handlers from old objects to new ones, so only the
 * spectra on show trigger redraws. The explicit interface members at the end let a host reach the
 * Dispatcher and set Background without touching the rest of the viewer.
 */
using System;
using System.Linq;

using NORVOLOR.Mustang.Controls.Spectrum;
using NORVOLOR.Mustang.Controls.Spectrum.InteractionTools;

using NORVOLOR.Remote.Controls;

using Color = System.Windows.Media.Color;

namespace NORVOLOR.Mustang.Controls.Remote
{
    public class RemoteSpectrumViewer : SpectrumViewer, IRemoteWpfEventConsumer
    {
        public RemoteSpectrumViewer()
        {
            // The background starts transparent; a brush can replace it later through the
            // interface Background setter.
            Background = System.Windows.Media.Brushes.Transparent;
            // A pan/zoom tool receives every forwarded mouse event until another tool is assigned.
            InteractionTool = new PanZoomTool();
        }

        /// <summary>
        /// A listener such as the server subscribes here and queues a render of this viewer each
        /// time the event is raised.
        /// </summary>
        public event EventHandler RedrawRequested;

        /// <summary>
        /// The key under which a host stores this viewer, so it should be unique among registered
        /// viewers.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// The pixel size a remote client asked for; a width or height below one means nothing is
        /// rendered.
        /// </summary>
        public System.Windows.Size RequestedSize { get; set; }

        /// <summary>
        /// Descriptors are matched exactly; unknown ones do nothing, and none of these cases reads
        /// the payload.
        /// </summary>
        public void OnCustomEvent(string descriptor, byte[] payload)
        {
            switch (descriptor)
            {
                case "ResetScales":
                    ResetScales();
                    break;
                case "LockXAxis":
                    IsXAxisLocked = true;
                    break;
                case "UnlockXAxis":
                    IsXAxisLocked = false;
                    break;
                case "LockYAxis":
                    IsYAxisLocked = true;
                    break;
                case "UnlockYAxis":
                    IsYAxisLocked = false;
                    break;
            }
        }

        public void RequestRedraw()
        {
            // The null-conditional call makes a redraw request without subscribers a no-op.
            RedrawRequested?.Invoke(this, EventArgs.Empty);
        }

        public void OnRemoteMouseEnter(RemoteMouseEvent mouseEvent)
        {
            // With InteractionTool set to null, forwarded events are simply dropped.
            InteractionTool?.OnRemoteMouseEnter(mouseEvent);
        }

        public void OnRemoteMouseLeave(RemoteMouseEvent mouseEvent)
        {
            InteractionTool?.OnRemoteMouseLeave(mouseEvent);
        }

        public void OnRemoteMouseMove(RemoteMouseEvent mouseEvent)
        {
            InteractionTool?.OnRemoteMouseMove(mouseEvent);
        }

        public void OnRemoteMouseDown(RemoteMouseButtonEvent mouseEvent)
        {
            InteractionTool?.OnRemoteMouseDown(mouseEvent);
        }

        public void OnRemoteMouseLeftButtonDown(RemoteMouseButtonEvent mouseEvent)
        {
            InteractionTool?.OnRemoteMouseLeftButtonDown(mouseEvent);
        }

        public void OnRemoteMouseUp(RemoteMouseButtonEvent mouseEvent)
        {
            InteractionTool?.OnRemoteMouseUp(mouseEvent);
        }

        public void OnRemoteMouseLeftButtonUp(RemoteMouseButtonEvent mouseEvent)
        {
            InteractionTool?.OnRemoteMouseLeftButtonUp(mouseEvent);
        }

        public void OnRemoteMouseWheel(RemoteMouseWheelEvent mouseEvent)
        {
            InteractionTool?.OnRemoteMouseWheel(mouseEvent);
        }

        public void OnRemoteMouseCaptured(RemoteMouseEvent mouseEvent)
        {
            InteractionTool?.OnRemoteMouseCaptured(mouseEvent);
        }

        public void OnRemoteMouseCaptureLost(RemoteMouseEvent mouseEvent)
        {
            InteractionTool?.OnRemoteOnMouseCaptureLost(mouseEvent);
        }

        protected override void OnComparisonSpectraVisualsCollectionChanged(System.Collections.IList oldItems, System.Collections.IList newItems)
        {
            // The base handler runs before the subscriptions below are rewired.
            base.OnComparisonSpectraVisualsCollectionChanged(oldItems, newItems);

            // Stop watching for `SpectrumView` changes associated with any removed items in the 'Spectrum' list
            if (oldItems != null)
            {
                // OfType skips any item that is not a SpectrumVisual, so those items are never
                // subscribed or unsubscribed.
                foreach (var visual in oldItems.OfType<SpectrumVisual>())
                {
                    visual.PropertyChanged -= OnSpectrumViewPropertyChanged;
                    visual.SpectrumView.DataChanged -= OnSpectrumViewDataChanged;
                }
            }

            // Look for any `SpectrumView` changes associated with any new items in the 'Spectrum' list
            if (newItems != null)
            {
                foreach (var visual in newItems.OfType<SpectrumVisual>())
                {
                    visual.PropertyChanged += OnSpectrumViewPropertyChanged;
                    visual.SpectrumView.DataChanged += OnSpectrumViewDataChanged;
                }
            }

            // One redraw is requested per collection change, even when no item matched.
            RequestRedraw();
        }

        public override void OnSpectrumChanged(SpectrumView oldValue, SpectrumView newValue)
        {
            base.OnSpectrumChanged(oldValue, newValue);

            // Unhooking the old spectrum keeps it from triggering redraws after it is replaced.
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= OnSpectrumViewPropertyChanged;
                oldValue.SpectrumData.DataChanged -= OnSpectrumViewDataChanged;
            }

            if (newValue != null)
            {
                newValue.PropertyChanged += OnSpectrumViewPropertyChanged;
                newValue.SpectrumData.DataChanged += OnSpectrumViewDataChanged;
            }

            RequestRedraw();
        }

        private void OnSpectrumViewPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RequestRedraw();
        }

        private void OnSpectrumViewDataChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }

        /// <summary>
        /// Explicit implementations expose these members only through the interface.
        /// </summary>
        System.Windows.Threading.Dispatcher IRemoteWpfEventConsumer.Dispatcher => Dispatcher;

        System.Windows.Media.Brush IRemoteWpfEventConsumer.Background
        {
            get => Background;
            set => Background = value;
        }
    }
}

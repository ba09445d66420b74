using System.Windows;
using System.Windows.Input;
using NORVOLOR.Remote.Controls;

namespace NORVOLOR.Mustang.Controls.Spectrum.InteractionTools
{
    /// <summary>
    /// What the mouse does on a spectrum viewer: a tool subscribes to the viewer's events while it
    /// is the viewer's tool, and reads positions through the viewer's axes.
    /// </summary>
    public abstract class InteractionTool
    {
        private ISpectrumViewer spectrumViewer;
        private Cursor cursor;

        /// <summary>Gets or sets the viewer the tool works on; the tool follows its events while set.</summary>
        public ISpectrumViewer SpectrumViewer
        {
            get => spectrumViewer;
            set
            {
                if (spectrumViewer == value)
                {
                    return;
                }
                UnsubscribeFromViewerEvents();
                spectrumViewer = value;
                SubscribeToViewerEvents();
                ApplyCursor();
            }
        }

        /// <summary>Gets or sets the cursor the viewer shows while the tool is in use.</summary>
        public Cursor Cursor
        {
            get => cursor;
            set
            {
                cursor = value;
                ApplyCursor();
            }
        }

        /// <summary>Gets the viewer's energy axis.</summary>
        protected IAxis XAxis => SpectrumViewer?.XAxis;

        /// <summary>Gets the viewer's counts axis.</summary>
        protected IAxis YAxis => SpectrumViewer?.YAxis;

        /// <summary>Gets the viewer's second counts axis.</summary>
        protected IAxis AltYAxis => SpectrumViewer?.AltYAxis;

        /// <summary>Ends whatever the tool is doing.</summary>
        public virtual void Reset()
        {
            ReleaseMouse();
        }

        /// <summary>Starts following the viewer's events.</summary>
        protected virtual void SubscribeToViewerEvents()
        {
        }

        /// <summary>Stops following the viewer's events.</summary>
        protected virtual void UnsubscribeFromViewerEvents()
        {
        }

        /// <summary>Captures the mouse to the viewer; false when it could not be captured.</summary>
        protected bool CaptureMouse()
        {
            return SpectrumViewer != null && Mouse.Capture(SpectrumViewer);
        }

        /// <summary>Releases a capture the viewer holds.</summary>
        protected void ReleaseMouse()
        {
            if (SpectrumViewer != null && Mouse.Captured == SpectrumViewer)
            {
                Mouse.Capture(null);
            }
        }

        /// <summary>The energy under the mouse.</summary>
        protected double GetXValue(MouseEventArgs e) => XAxis.GetValueAtPosition(GetGraphPosition(e).X);

        /// <summary>The counts under the mouse.</summary>
        protected double GetYValue(MouseEventArgs e) => YAxis.GetValueAtPosition(GetGraphPosition(e).Y);

        /// <summary>The energy under a remote client's mouse.</summary>
        protected double GetTranslatedXValue(RemoteMouseEvent mouseEvent) => XAxis.GetValueAtPosition(Translate(mouseEvent).X);

        /// <summary>The counts under a remote client's mouse.</summary>
        protected double GetTranslatedYValue(RemoteMouseEvent mouseEvent) => YAxis.GetValueAtPosition(Translate(mouseEvent).Y);

        /// <summary>True when an energy and counts value lie inside the axes' visible ranges.</summary>
        protected bool IsMouseInSpectrumArea(double x, double y)
        {
            return XAxis != null && YAxis != null
                && x >= XAxis.Minimum && x <= XAxis.Maximum
                && y >= YAxis.Minimum && y <= YAxis.Maximum;
        }

        internal virtual void OnRemoteMouseEnter(RemoteMouseEvent mouseEvent)
        {
        }

        internal virtual void OnRemoteMouseLeave(RemoteMouseEvent mouseEvent)
        {
        }

        internal virtual void OnRemoteMouseMove(RemoteMouseEvent mouseEvent)
        {
        }

        internal virtual void OnRemoteMouseDown(RemoteMouseButtonEvent mouseEvent)
        {
        }

        internal virtual void OnRemoteMouseLeftButtonDown(RemoteMouseButtonEvent mouseEvent)
        {
        }

        internal virtual void OnRemoteMouseUp(RemoteMouseButtonEvent mouseEvent)
        {
        }

        internal virtual void OnRemoteMouseLeftButtonUp(RemoteMouseButtonEvent mouseEvent)
        {
        }

        internal virtual void OnRemoteMouseWheel(RemoteMouseWheelEvent mouseEvent)
        {
        }

        internal virtual void OnRemoteMouseCaptured(RemoteMouseEvent mouseEvent)
        {
        }

        internal virtual void OnRemoteOnMouseCaptureLost(RemoteMouseEvent mouseEvent)
        {
        }

        private Point GetGraphPosition(MouseEventArgs e)
        {
            return e.GetPosition(SpectrumViewer.GraphRegion ?? SpectrumViewer);
        }

        private Point Translate(RemoteMouseEvent mouseEvent)
        {
            if (SpectrumViewer is UIElement viewer && SpectrumViewer.GraphRegion is UIElement graph)
            {
                return viewer.TranslatePoint(mouseEvent.Position, graph);
            }
            return mouseEvent.Position;
        }

        private void ApplyCursor()
        {
            if (SpectrumViewer is FrameworkElement viewer)
            {
                viewer.Cursor = cursor;
            }
        }
    }
}

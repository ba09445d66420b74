// Stand-in for DynamicDataDisplay (not served by any registry): mouse navigation of a plotter
// (drag to pan, wheel to zoom) and the adorner that shows a selection rectangle.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay.Navigation
{
    /// <summary>
    /// A transparent layer over the graphs that takes the mouse.
    /// </summary>
    public abstract class MouseNavigationBase : ContentControl, IPlotterElement
    {
        /// <summary>Initializes the layer.</summary>
        protected MouseNavigationBase()
        {
            Content = new Border { Background = Brushes.Transparent };
            Focusable = false;
        }

        /// <inheritdoc />
        public Plotter Plotter => Plotter2D;

        /// <summary>Gets the plotter.</summary>
        public Plotter2D Plotter2D { get; private set; }

        /// <summary>Gets the plotter's viewport.</summary>
        public Viewport2D Viewport => Plotter2D?.Viewport;

        /// <inheritdoc />
        void IPlotterElement.OnPlotterAttached(Plotter plotter)
        {
            Plotter2D = (Plotter2D)plotter;
            plotter.CentralGrid.Children.Add(this);
            OnPlotterAttached(plotter);
        }

        /// <inheritdoc />
        void IPlotterElement.OnPlotterDetaching(Plotter plotter)
        {
            OnPlotterDetaching(plotter);
            plotter.CentralGrid.Children.Remove(this);
            Plotter2D = null;
        }

        /// <summary>Called once the layer is in the plotter.</summary>
        protected virtual void OnPlotterAttached(Plotter plotter)
        {
        }

        /// <summary>Called before the layer leaves the plotter.</summary>
        protected virtual void OnPlotterDetaching(Plotter plotter)
        {
        }
    }

    /// <summary>
    /// Drag with the left button to pan, turn the wheel to zoom about the mouse.
    /// </summary>
    public class MouseNavigation : MouseNavigationBase
    {
        private Point? panStart;

        /// <inheritdoc />
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Left unhandled, so that the plotter's own handlers (selection tools) see the press
            // too; one of them that captures the mouse takes the drag over from the pan.
            panStart = e.GetPosition(this).ScreenToViewport(Viewport.Transform);
            CaptureMouse();
        }

        /// <inheritdoc />
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (panStart.HasValue && e.LeftButton == MouseButtonState.Pressed)
            {
                var current = e.GetPosition(this).ScreenToViewport(Viewport.Transform);
                var visible = Viewport.Visible;
                visible.Location += panStart.Value - current;
                Viewport.Visible = visible;
            }
        }

        /// <inheritdoc />
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            panStart = null;
            ReleaseMouseCapture();
        }

        /// <inheritdoc />
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            panStart = null;
            base.OnLostMouseCapture(e);
        }

        /// <inheritdoc />
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            var point = e.GetPosition(this).ScreenToViewport(Viewport.Transform);
            Viewport.Visible = Viewport.Visible.Zoom(point, e.Delta > 0 ? 1 / 1.2 : 1.2);
            e.Handled = true;
        }
    }

    /// <summary>
    /// Draws a selection rectangle over an element.
    /// </summary>
    public class RectangleSelectionAdorner : Adorner
    {
        private readonly Pen pen = new Pen(Brushes.Black, 1) { DashStyle = DashStyles.Dash };
        private readonly Brush fill = new SolidColorBrush(Color.FromArgb(0x30, 0x00, 0x78, 0xD7));

        /// <summary>Initializes the adorner of an element.</summary>
        public RectangleSelectionAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        /// <summary>Gets or sets the rectangle; null draws nothing.</summary>
        public Rect? Border { get; set; }

        /// <inheritdoc />
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (Border.HasValue)
            {
                drawingContext.DrawRectangle(fill, pen, Border.Value);
            }
        }
    }
}

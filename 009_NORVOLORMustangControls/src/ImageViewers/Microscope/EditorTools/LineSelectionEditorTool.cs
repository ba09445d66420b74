using System.Windows;
using System.Windows.Input;

using NORVOLOR.Mustang.Data.Regions;
using NORVOLOR.Mustang.Controls.ImageViewers;
using System.Windows.Media.Imaging;
using NORVOLOR.Mustang.Controls;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    /// <summary>
    /// An editor tool that is used for selecting a bounding box region.
    /// </summary>
    public class LineSelectionEditorTool : SelectionEditorTool
    {
        private Point start;
        private Point end;

        /// <summary>
        /// Construct a default instance of the LineSelectionEditorTool class.
        /// </summary>
        public LineSelectionEditorTool(ISelectionStrategy strategy)
            : base(strategy) { }

        /// <summary>
        /// Construct a default instance of the LineSelectionEditorTool class.
        /// </summary>
        public LineSelectionEditorTool() : this(new MicroscopeImageViewerSelectionStrategy()) { }

        /// <summary>
        /// Initialize the tool.
        /// </summary>
        public override void Load()
        {
            base.Load();
            Dragging = false;
        }

        protected override BitmapImage CreateCursorModeOverlay()
        {
            return new BitmapImage(Global.MakePackUri(@"Images/LineCursorOverlay.png"));
        }

        /// <summary>
        /// Handles the MouseMove event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        public override void MouseMove(MouseEventArgs e)
        {
            // Without an editor visual there is nowhere to measure the mouse position against, so
            // the event is left unhandled.
            if (this.EditorVisual == null)
                return;

            if (!Dragging)
                return;

            // Find the end point of the bounding box.
            end = e.GetPosition(EditorVisual);
            // Converts the point from screen space into image space so the line is stored in
            // bitmap coordinates.
            end = GetTransformedPosition(end);

            // Recalculate the selected region and force the editor to redraw.
            CalculateSelectionLine();
            e.Handled = true;
        }

        /// <summary>
        /// Handles the MouseDown event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        public override void MouseDown(MouseButtonEventArgs e)
        {
            if (this.EditorVisual == null)
                return;

            // When the strategy disables selection, no drag starts, so the later MouseMove and
            // MouseUp calls return early.
            if (!SelectionStrategy.IsSelectionEnabled)
                return;

            // Find the top-left point of the bounding box.
            start = e.GetPosition(EditorVisual);
            start = GetTransformedPosition(start);
            // Start and end begin equal, so the first redraw shows a zero-length line at the click
            // point.
            end = start;
            // A fresh region replaces the previous selection; the strategy is expected to push it
            // to the viewer.
            SelectedRegion = new LineRegion(new Point(), new Point());

            // Recalculate the selected region and force the editor to redraw.
            CalculateSelectionLine();

            // Setup the object for dragging
            this.ImageViewer.CaptureMouse();
            Dragging = true;

            e.Handled = true;
        }

        /// <summary>
        /// Handles the MouseUp event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        public override void MouseUp(MouseButtonEventArgs e)
        {
            if (this.EditorVisual == null)
                return;

            if (!Dragging)
                return;

            // Find the end point of the bounding box.
            end = e.GetPosition(EditorVisual);
            end = GetTransformedPosition(end);

            // Recalculate the selected region and force the editor to redraw.
            CalculateSelectionLine();

            // Clear the down flag and release the capture.
            this.ImageViewer.ReleaseMouseCapture();
            Dragging = false;

            // Assumes the region set in MouseDown is still a LineRegion; any other type here would
            // make selectedLine null.
            LineRegion selectedLine = this.SelectedRegion as LineRegion;
            var selectionBounds = CalculateImageBoundingBox();
            // A line lying wholly outside the image is discarded and replaced by an empty line,
            // and no completion event is raised.
            if ( ! selectedLine.BoundingBox.IntersectsWith(selectionBounds))
            {
                SelectedRegion = new LineRegion(new Point(), new Point());
                return;
            }
            
            OnSelectionComplete();
            e.Handled = true;
        }

        /// <summary>
        /// Calculates the end points of the line.
        /// </summary>
        protected void CalculateSelectionLine()
        {
            LineRegion selectedLine = this.SelectedRegion as LineRegion;

            // Nothing is updated when the selected region is not a LineRegion.
            if (selectedLine == null)
                return;

            selectedLine.Start = new Point(start.X, start.Y);
            selectedLine.End = new Point(end.X, end.Y);
        }
    }
}

/*
 * Lets the user drag out a single line selection, optionally locked to horizontal or vertical.
 * MouseDown records the start and installs an empty LineRegion as the selected region, and
 * MouseMove updates the end point. MouseUp finalises the line, completing the selection only if
 * its bounding box touches the image bounds and otherwise resetting it. CalculateSelectionLine
 * turns start, end and LineConstraint into the region's endpoints and is rerun whenever any of
 * them changes.
 */
using NORVOLOR.Mustang.Data.Regions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools 
{
    public class EbsdSingleLineSelectionEditorTool : SelectionEditorTool
    {
        /// <summary>
        /// Start and end in the coordinates returned by GetTransformedPosition. They are kept apart
        /// from the region so a new constraint can be applied to the raw end point.
        /// </summary>
        private Point start;
        private Point end;
        private LineDirectionMode lineConstraint;

        public EbsdSingleLineSelectionEditorTool(ISelectionStrategy strategy)
            : base(strategy)
        {
        }

        public EbsdSingleLineSelectionEditorTool()
            :this(new MicroscopeImageViewerSelectionStrategy())
        {

        }

        public LineDirectionMode LineConstraint
        {
            get { return lineConstraint; }
            // Changing the constraint during or after a drag immediately reshapes the current
            // line; setting the same value does nothing.
            set 
            {
                if (lineConstraint == value)
                    return;

                lineConstraint = value;
                this.CalculateSelectionLine();
            }
        }

        public override void Load()
        {
            base.Load();
            this.Dragging = false;
        }

        protected override BitmapImage CreateCursorModeOverlay()
        {
            return new BitmapImage(Global.MakePackUri("Images/LineCursorOverlay.png"));
        }

        public override void MouseMove(MouseEventArgs e)
        {
            if (this.EditorVisual == null)
                return;

            if (!Dragging)
                return;

            end = e.GetPosition(this.EditorVisual);
            end = GetTransformedPosition(end);
            CalculateSelectionLine();
            e.Handled = true;
        }

        public override void MouseDown(MouseButtonEventArgs e)
        {
            if (this.EditorVisual == null)
                return;

            // No selection starts while the strategy has selection disabled.
            if (!this.SelectionStrategy.IsSelectionEnabled)
                return;
            start = e.GetPosition(this.EditorVisual);
            start = GetTransformedPosition(start);
            end = start;
            // Fresh region on each press; CalculateSelectionLine then makes it a zero-length line
            // at the press point.
            this.SelectedRegion = new LineRegion(new Point(), new Point());
            CalculateSelectionLine();
            this.ImageViewer.CaptureMouse();
            Dragging = true;
            e.Handled = true;
        }

        public override void MouseUp(MouseButtonEventArgs e)
        {
            if (this.EditorVisual == null)
                return;

            if (!Dragging)
                return;
            end = e.GetPosition(this.EditorVisual);
            end = GetTransformedPosition(end);
            CalculateSelectionLine();
            this.ImageViewer.ReleaseMouseCapture();
            Dragging = false;
            var line = this.SelectedRegion as LineRegion;

            // Check for intersection with current image
            Rect imageBounds = CalculateImageBoundingBox();
            // A line lying wholly outside the image is discarded: the region becomes a zero-length
            // line at the origin and the event stays unhandled.
            if (line.BoundingBox.IntersectsWith(imageBounds))
            {
                this.OnSelectionComplete();
            }
            else
            {
                this.SelectedRegion = new LineRegion(new Point(), new Point()); // Clear selection
                return;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Start is always the press point; the end depends on LineConstraint. Example: start (10,
        /// 20) and end (50, 80) give end (50, 20) for X, (10, 80) for Y and (50, 80) for FreeForm.
        /// Other values leave End as it was, and nothing happens when the selected region is not a
        /// LineRegion.
        /// </summary>
        protected void CalculateSelectionLine()
        {
            var line = this.SelectedRegion as LineRegion;
            if (line == null)
                return;

            line.Start = new Point(start.X, start.Y);
            switch(this.LineConstraint)
            {
                case LineDirectionMode.X:
                    line.End = new Point(end.X, start.Y);
                    break;
                case LineDirectionMode.Y:
                    line.End = new Point(start.X, end.Y);
                    break;
                case LineDirectionMode.FreeForm:
                    line.End = new Point(end.X, end.Y);
                    break;
            }
        }
    }
}

/*
 * Lets the user drag out an elliptical selection region through the injected or default selection
 * strategy. MouseDown installs an empty EllipseRegion as the selected region and captures the
 * mouse, and MouseMove reshapes it from the press point to the pointer. MouseUp completes the
 * selection only when the region's bounding box meets the image bounds; otherwise it replaces the
 * region with an empty one.
 */
using NORVOLOR.Mustang.Controls.ImageViewers;
using NORVOLOR.Mustang.Data.Regions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools 
{
    public class EllipseSelectionEditorTool : SelectionEditorTool
    {
        /// <summary>
        /// Corners in transformed coordinates; the region's rectangle is rebuilt from them on every
        /// update.
        /// </summary>
        private Point start;
        private Point end;

        public EllipseSelectionEditorTool(ISelectionStrategy strategy)
            : base(strategy)
        {
        }

        public EllipseSelectionEditorTool()
            : this(new MicroscopeImageViewerSelectionStrategy())
        {

        }

        public override void Load()
        {
            base.Load();
            this.Dragging = false;
        }

        protected override BitmapImage CreateCursorModeOverlay()
        {
            return new BitmapImage(Global.MakePackUri("Images/EllipseCursorOverlay.png"));
        }

        public override void MouseMove(MouseEventArgs e)
        {
            if (this.EditorVisual == null)
                return;
            if (!Dragging)
                return;
            end = e.GetPosition(this.EditorVisual);
            end = GetTransformedPosition(end);
            CalculateSelectionEllipse();
            e.Handled = true;
        }

        public override void MouseDown(MouseButtonEventArgs e)
        {
            if (this.EditorVisual == null)
                return;
            // Presses are ignored while the strategy has selection disabled.
            if (!this.SelectionStrategy.IsSelectionEnabled)
                return;
            start = e.GetPosition(this.EditorVisual);
            start = GetTransformedPosition(start);
            end = start;
            this.SelectedRegion = new EllipseRegion(new Point(), new Size());
            CalculateSelectionEllipse();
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
            CalculateSelectionEllipse();
            this.ImageViewer.ReleaseMouseCapture();
            Dragging = false;
            var ellipse = this.SelectedRegion as EllipseRegion;
 
            // An ellipse that misses the image entirely is dropped: the selection becomes an empty
            // RectangleRegion at the origin and the event is left unhandled.
            if (ellipse.BoundingBox.IntersectsWith(this.CalculateImageBoundingBox()))
            {
                this.OnSelectionComplete();
            }
            else
            {
                this.SelectedRegion = new RectangleRegion(new Point(), new Size());// Clear selection
                return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Sets the ellipse's bounding rectangle from the two corners with non-negative size.
        /// Example: start (40, 10) and end (20, 30) give Rect(20, 10, 20, 20). Returns without
        /// change when the selected region is not an EllipseRegion.
        /// </summary>
        protected void CalculateSelectionEllipse()
        {
            var rectangle = this.SelectedRegion as EllipseRegion; ;
            if (rectangle == null)
                return;

            var top = System.Math.Min(start.Y, end.Y);
            var left = System.Math.Min(start.X, end.X);
            var width = System.Math.Abs(start.X - end.X);
            var height = System.Math.Abs(start.Y - end.Y);

            rectangle.Rectangle = new Rect(left, top, width, height);
        }
    }
}

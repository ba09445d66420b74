/*
 * Selects a rectangular area by dragging. CreateSelectionRegion supplies the region and
 * CalculateSelectionRectangle keeps its bounds up to date. At mouse down the region is created at
 * zero size, and on every move it is resized. At release the final corner is applied and capture
 * is released; the selection is then completed or, if it misses the image, reset to a new empty
 * region. Subclasses can override the region factory, the bounds calculation and the point
 * normalisation.
 */
using System;
using System.Windows;
using System.Windows.Input;
using NORVOLOR.Mustang.Data.Regions;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    public class RectangleSelectionEditorTool :  SelectionEditorTool
    {
        /// <summary>
        /// Drag corners in transformed coordinates; after NormalisePoints, start is the top-left
        /// and end the bottom-right.
        /// </summary>
        private Point start;
        private Point end;

        public RectangleSelectionEditorTool(ISelectionStrategy strategy) : base(strategy)
        {
            Dragging = false;
        }

        public RectangleSelectionEditorTool() : 
            this(new MicroscopeImageViewerSelectionStrategy())
        {
        }

        public override void Load()
        {
            base.Load();
            Dragging = false;
        }

        protected override System.Windows.Media.Imaging.BitmapImage CreateCursorModeOverlay()
        {
            return new System.Windows.Media.Imaging.BitmapImage(Global.MakePackUri("Images/RectangleCursorOverlay.png"));
        }

        public override void MouseMove(MouseEventArgs e)
        {
            if (EditorVisual == null)
                return;

            if (!Dragging)
                return;

            end = e.GetPosition(EditorVisual);
            end = GetTransformedPosition(end);

            CalculateSelectionRectangle();

            e.Handled = true;
        }

        /// <summary>
        /// Swaps coordinates so that start holds the smaller X and Y: start (10, 5) and end (4, 8)
        /// become start (4, 5) and end (10, 8). It runs only after the region's bounds are set, so
        /// it changes the points, not the region.
        /// </summary>
        protected virtual void NormalisePoints()
        {
            if (start.X > end.X)
            {
                var swap = start.X;
                start.X = end.X;
                end.X = swap;
            }

            if (start.Y > end.Y)
            {
                var swap = start.Y;
                start.Y = end.Y;
                end.Y = swap;
            }
        }

        public override void MouseDown(MouseButtonEventArgs e)
        {
            if (EditorVisual == null)
                return;

            if (!SelectionStrategy.IsSelectionEnabled)
                return;

            start = e.GetPosition(EditorVisual);
            start = GetTransformedPosition(start);
            end = start;

            // The new region starts empty, and CalculateSelectionRectangle then gives it zero size
            // at the press point.
            SelectedRegion = CreateSelectionRegion();

            CalculateSelectionRectangle();

            ImageViewer.CaptureMouse();
            Dragging = true;

            e.Handled = true;
        }

        public override void MouseUp(MouseButtonEventArgs e)
        {
            if (EditorVisual == null)
                return;

            if (!Dragging)
                return;

            // A selection region of another type ends the release here, after the drag is ended
            // and capture is released.
            var region = SelectedRegion as RectangleRegion;
            if (region == null)
            {
                ImageViewer.ReleaseMouseCapture();
                Dragging = false;
                return;
            }

            end = e.GetPosition(EditorVisual);
            end = GetTransformedPosition(end);

            CalculateSelectionRectangle();

            ImageViewer.ReleaseMouseCapture();
            Dragging = false;
      
            NormalisePoints();

            var imageBoundingBox = CalculateImageBoundingBox();

            if (!region.BoundingBox.IntersectsWith(imageBoundingBox))
            {
                // No completion is raised for a rectangle that misses the image, and the event is
                // left unhandled.
                SelectedRegion = CreateSelectionRegion();
                return;
            }
            else
            {
                OnSelectionComplete();
            }

            e.Handled = true;
        }

        protected virtual RegionBase CreateSelectionRegion()
        {
            return new RectangleRegion();
        }

        protected virtual void CalculateSelectionRectangle()
        {
            var region = SelectedRegion as RectangleRegion;
            // Regions of other types are left as they are.
            if (region == null)
                return;

            var top = Math.Min(start.Y, end.Y);
            var left = Math.Min(start.X, end.X);

            var width = Math.Abs(start.X - end.X);
            var height = Math.Abs(start.Y - end.Y);

            region.Rectangle = new Rect(left, top, width, height);
        }
    }
}

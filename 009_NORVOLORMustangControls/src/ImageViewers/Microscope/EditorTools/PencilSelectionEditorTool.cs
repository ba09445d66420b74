/*
 * Lets the user draw a freehand selection by dragging. A polyline starts at mouse down, grows
 * while the mouse moves, and at mouse up becomes the completed selection if it touches the image.
 * The mouse is captured for the whole drag, so moves and the release outside the viewer still
 * arrive here.
 */
using System.Windows;
using System.Windows.Input;
using NORVOLOR.Mustang.Data.Regions;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    public class PencilSelectionEditorTool : SelectionEditorTool
    {
        /// <summary>
        /// Minimum spacing of 15 units between kept points, measured in editor visual coordinates
        /// before transformation.
        /// </summary>
        private const double MinDistanceSquared = 15 * 15;
        /// <summary>
        /// Last point that was added, in editor visual coordinates; the trailing point that follows
        /// the cursor does not move it.
        /// </summary>
        private Point lastPoint;

        public PencilSelectionEditorTool(ISelectionStrategy strategy) : base(strategy)
        {
        }

        public PencilSelectionEditorTool() : this(new MicroscopeImageViewerSelectionStrategy())
        {
        }

        public override void Load()
        {
            base.Load();
            Dragging = false;
        }

        protected override System.Windows.Media.Imaging.BitmapImage CreateCursorModeOverlay()
        {
            return new System.Windows.Media.Imaging.BitmapImage(Global.MakePackUri("Images/PencilCursorOverlay.png"));
        }

        public override void MouseMove(MouseEventArgs e)
        {
            var polyline = SelectedRegion as PolyLineRegion;
            if (!Dragging || polyline == null)
                return;

            var position = e.GetPosition(EditorVisual);
            var squaredDistance =
                ((position.X - lastPoint.X) * (position.X - lastPoint.X)) +
                ((position.Y - lastPoint.Y) * (position.Y - lastPoint.Y));

            var graphicalPoint = GetTransformedPosition(position);
            // With the last kept point at (0, 0), a move to (9, 12) gives 81 + 144 = 225, which is
            // not below the limit, so a new point is added.
            if (squaredDistance < MinDistanceSquared)
            {
                // too close to the previous point, just update the last point's position
                polyline.Points[polyline.Points.Count - 1] = graphicalPoint;
            }
            else
            {
                polyline.Points.Add(graphicalPoint);
                lastPoint = position;
            }

            e.Handled = true;
        }

        public override void MouseDown(MouseButtonEventArgs e)
        {
            if (!SelectionStrategy.IsSelectionEnabled)
                return;

            Dragging = true;

            var position = e.GetPosition(EditorVisual);
            lastPoint = position;
            var polyline = new PolyLineRegion();

            position = GetTransformedPosition(position);

            polyline.Points.Add(position);
            polyline.Points.Add(position); // always have an extra point for mouse cursor in MouseMove
 
            SelectedRegion = polyline;

            ImageViewer.CaptureMouse();

            e.Handled = true;
        }

        public override void MouseUp(MouseButtonEventArgs e)
        {
            var polyline = SelectedRegion as PolyLineRegion;
            if (!Dragging || polyline == null)
                return;

            Dragging = false;

            var imageBoundingBox = CalculateImageBoundingBox();

            if (!polyline.BoundingBox.IntersectsWith(imageBoundingBox))
            {
                // A line lying wholly outside the image is replaced with an empty rectangle, and
                // no completion is raised.
                SelectedRegion = new RectangleRegion();
                ImageViewer.ReleaseMouseCapture();
                return;
            }

            // The completed selection is a new region built from the drawn points, not the one
            // edited during the drag.
            SelectedRegion = new PolyLineRegion(polyline.Points);
            OnSelectionComplete();

            ImageViewer.ReleaseMouseCapture();
            e.Handled = true;
        }
    }
}

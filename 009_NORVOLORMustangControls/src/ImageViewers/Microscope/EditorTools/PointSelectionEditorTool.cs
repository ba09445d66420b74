/*
 * Selects a single image point. Pressing inside the image starts a drag, the point follows the
 * cursor while it stays inside the image, and releasing the button completes the selection.
 */
using System.Windows;
using System.Windows.Input;
using NORVOLOR.Mustang.Data.Regions;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    public class PointSelectionEditorTool : SelectionEditorTool
    {
        public PointSelectionEditorTool(ISelectionStrategy strategy) : base(strategy)
        {
        }

        public PointSelectionEditorTool() :
            this(new MicroscopeImageViewerSelectionStrategy())
        {
        }

        public override void MouseDown(MouseButtonEventArgs e)
        {
            if (EditorVisual == null || ImageViewer == null)
                return;

            if (!SelectionStrategy.IsSelectionEnabled)
                return;

            var position = e.GetPosition(EditorVisual);
            var graphicalPoint = GetTransformedPosition(position);

            // A press outside the image does nothing, so no drag starts and no capture is taken.
            if (!IsPointWithinImageRegion(graphicalPoint))
                return;

            var pointRegion = new PointRegion(graphicalPoint);

            SelectedRegion = pointRegion;

            ImageViewer.CaptureMouse();

            Dragging = true;

            e.Handled = true;
        }


        public override void MouseMove(MouseEventArgs e)
        {
            if (EditorVisual == null)
                return;

            if (!Dragging)
                return;

            var currentPosition = e.GetPosition(EditorVisual);

            var graphicalPoint = GetTransformedPosition(currentPosition);
            // Positions outside the image are ignored, leaving the point at the last position
            // inside it.
            if (!IsPointWithinImageRegion(graphicalPoint))
                return;

            var pointRegion = new PointRegion(graphicalPoint);

            SelectedRegion = pointRegion;

            e.Handled = true;
        }

        public override void MouseUp(MouseButtonEventArgs e)
        {
            if (EditorVisual == null)
                return;

            if (!Dragging)
                return;

            var currentPosition = e.GetPosition(EditorVisual);

            var graphicalPoint = GetTransformedPosition(currentPosition);

            // When the button is released outside the image, the previously selected point is
            // kept; capture is released and completion is raised either way.
            if (IsPointWithinImageRegion(graphicalPoint))
            {
                var pointRegion = new PointRegion(graphicalPoint);

                SelectedRegion = pointRegion;
            }

            ImageViewer.ReleaseMouseCapture();
            Dragging = false;

            OnSelectionComplete();

            e.Handled = true;
        }
    }
}

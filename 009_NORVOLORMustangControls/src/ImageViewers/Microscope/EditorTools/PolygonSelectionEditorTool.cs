using System.Windows;
using System.Windows.Input;
using NORVOLOR.Mustang.Data.Regions;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    /// <summary>
    /// Polygon selection built from separate clicks; when maxNumberOfPoints is above zero the shape
    /// completes once the count exceeds it.
    /// </summary>
    public class PolygonSelectionEditorTool : SelectionEditorTool
    {
        private const double MinDistanceSquared = 15 * 15;
        private Point lastPoint;
        /// <summary>
        /// Counts the entries in polyline.Points and is used as its index, so it must be changed
        /// whenever a point is added.
        /// </summary>
        private int numberOfPoints;
        private PolyLineRegion polyline;
        /// <summary>
        /// Zero, the value from the constructors without a limit, means clicks keep adding points
        /// with no automatic completion.
        /// </summary>
        private readonly int maxNumberOfPoints;

        public PolygonSelectionEditorTool(ISelectionStrategy strategy) : base(strategy)
        {
        }

        public PolygonSelectionEditorTool(ISelectionStrategy strategy,int n) : base(strategy)
        {
            maxNumberOfPoints = n;
        }

        public PolygonSelectionEditorTool() : this(new MicroscopeImageViewerSelectionStrategy())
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

        public override void MouseDown(MouseButtonEventArgs e)
        {
            if (!SelectionStrategy.IsSelectionEnabled)
                return;

            var position = e.GetPosition(EditorVisual);

            var graphicalPosition = GetTransformedPosition(position);

            // The first click adds the start point, and the code below adds a second entry at the
            // same place that later clicks move or extend.
            if (numberOfPoints == 0)
            {
                polyline = new PolyLineRegion();
                
                ImageViewer.CaptureMouse();
                Dragging = true;

                polyline.Points.Add(graphicalPosition);
                numberOfPoints++;
            }

            // The distance is measured from lastPoint in screen coordinates, as in the freehand
            // tool.
            const double minDistanceSquared = MinDistanceSquared;

            // if the distance between 2 button downs is small enough then
            // just move the last point that was going to be added ...
            // effectively replacing it rather than adding another ...

            //if NumberOfPoints =1 then we will attempt to take the last point off .. which we don't want to do..
            if (numberOfPoints > 1 && ((position.X - lastPoint.X) * (position.X - lastPoint.X) + (position.Y - lastPoint.Y) * (position.Y - lastPoint.Y)) < minDistanceSquared)
            {
                // too close to the previous point, just update the last point's position
                polyline.Points[numberOfPoints - 1] = graphicalPosition;
            }
            else
            {
                polyline.Points.Add(graphicalPosition);
                numberOfPoints++;
                lastPoint = position;
            }

            SelectedRegion = polyline;

            e.Handled = true;
        }

        public override void MouseUp(MouseButtonEventArgs e)
        {
            if (!Dragging || polyline == null)
                return;
        
            var imageBoundingBox = CalculateImageBoundingBox();

            // A polygon entirely outside the image is dropped and replaced by an empty rectangle
            // region without completing.
            if (!polyline.BoundingBox.IntersectsWith(imageBoundingBox))
            {
                SelectedRegion = new RectangleRegion();
                Clear();
                return;
            }
            else
            {
                //if number of points exceeds the specified limit , fix the shaoe ,stop availability for mouse move and down
                if(maxNumberOfPoints>0 && numberOfPoints > maxNumberOfPoints)
                {
                    OnSelectionComplete();
                    // Resetting the count means the next click starts a new polygon.
                    Clear();
                }
            }
            e.Handled = true;
        }

        public override void Clear()
        {
            numberOfPoints = 0;
            Dragging = false;

            (this.ImageViewer as ImageViewer).ReleaseMouseCapture();
        }
    }
}

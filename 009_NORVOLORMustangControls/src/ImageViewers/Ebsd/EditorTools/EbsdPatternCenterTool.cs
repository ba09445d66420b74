/*
 * Lets the user drag the pattern center shown in an EbsdImageViewer and, when enabled, scale the
 * detector distance. While no drag is under way, MouseMove tests whether the cursor is within 10
 * units of the displayed pattern center and sets canMove. MouseDown then records the start
 * positions, sets isMoving and captures the mouse. Later MouseMove calls move the center or, with
 * Control held, scale the distance, until MouseUp ends the drag and releases capture. Every change
 * replaces ProjectionParameters with a new EbsdProjectionParameters object, and the mouse wheel
 * also scales the distance when CanChangeDetectorDistance is true.
 */
using NORVOLOR.Mustang.EbsdProcessing.SystemCalibration;
using NORVOLOR.Mustang.Controls.ImageViewers.EditorTools;
using System.Windows;
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Ebsd.EditorTools
{
    public class EbsdPatternCenterTool : EditorTool
    {
        /// <summary>
        /// Defaults to false, so Control-drag and wheel changes of the detector distance stay off
        /// unless this is set.
        /// </summary>
        public static readonly DependencyProperty CanChangeDetectorDistanceProperty =
          DependencyProperty.Register("CanChangeDetectorDistance", typeof(bool), typeof(EbsdPatternCenterTool), new FrameworkPropertyMetadata(false));

        public bool CanChangeDetectorDistance
        {
            get { return (bool)this.GetValue(CanChangeDetectorDistanceProperty); }
            set { this.SetValue(CanChangeDetectorDistanceProperty, value); }
        }

        /// <summary>
        /// True from a MouseDown that found canMove until the next MouseUp.
        /// </summary>
        private bool isMoving = false;
        /// <summary>
        /// Set only by the hover test in MouseMove while not dragging, and read by MouseDown.
        /// </summary>
        private bool canMove = false;
        /// <summary>
        /// The start points are fixed at MouseDown, so center moves are measured from the drag
        /// start rather than summed step by step.
        /// </summary>
        private Point startMousePosition;
        private Point startPatternCenterDisplayPoint;
        /// <summary>
        /// Updated on every move, so the Control-drag scaling works in steps between events.
        /// </summary>
        private Point previousMousePosition;

        public override void Unload()
        { }

        public override void Load()
        {}

        private static bool ControlKeyIsDown()
        {
            // The bitwise test counts Control as down even when other modifiers are held as well.
            return (Keyboard.Modifiers & ModifierKeys.Control) != 0;
        }

        public override void MouseEnter(System.Windows.Input.MouseEventArgs e)
        {
        }

        public override void MouseLeave(System.Windows.Input.MouseEventArgs e)
        {
        }

        public override void MouseMove(System.Windows.Input.MouseEventArgs e)
        {
            EbsdImageViewer imageViewer = this.ImageViewer as EbsdImageViewer;
            // There is nothing to do unless the viewer is an EbsdImageViewer with parameters and
            // is showing the pattern center.
            if (this.EditorVisual == null || imageViewer == null ||
                imageViewer.ProjectionParameters == null ||
                imageViewer.CurrentlyShowingPatternCenter == false)
            { return; }

            Point position = GetTransformedPosition(e.GetPosition(this.EditorVisual));


            // The pattern center display point is relative to this image rectangle's size, not to
            // the whole control.
            Rect rect = (Rect) imageViewer.GetValue(ImageViewer.ImageRectangleProperty);
            Size displayImageSize = new Size(rect.Width, rect.Height);
            if (this.isMoving == false)
            {
                Point ebspPatternCenterDisplayPoint = imageViewer.ProjectionParameters.GetPatternCenterDisplayPoint(displayImageSize);
                Point mousePoint2 = this.Transform.Transform(position);
                // Both points pass through Transform before measuring, so the 10-unit hit radius
                // applies after the transform; for example, with the center at (100,100) and the
                // mouse at (106,108) the distance is 10 and canMove becomes true.
                Point patternCenterPoint2 = this.Transform.Transform(ebspPatternCenterDisplayPoint);

                var distance = (mousePoint2 - patternCenterPoint2).Length;

                this.canMove = distance <= 10;
                if (this.canMove)
                {
                    this.Cursor = Mustang.Controls.Cursors.SizeAll;
                }
                else
                {
                    this.Cursor = Mustang.Controls.Cursors.Arrow;
                }
            }
            else
            {
                // Control is read on every move, so pressing or releasing it mid-drag switches
                // between scaling and moving.
                if (ControlKeyIsDown() && this.CanChangeDetectorDistance)
                {
                    var movement = position - previousMousePosition;
                    // Uses the step since the last move event, so the factor compounds over the
                    // drag. For example, a step of 0.05 of the displayed image width in X
                    // multiplies the distance by 1.05, and a step of -0.05 multiplies it by 0.95.
                    var scalingRatio = 1 + movement.X / displayImageSize.Width;

                    var newDetectorDistancePu = imageViewer.ProjectionParameters.DetectorDistancePu * scalingRatio;
                    imageViewer.ProjectionParameters = new EbsdProjectionParameters(
                        imageViewer.ProjectionParameters.PatternCenterXPu,
                        imageViewer.ProjectionParameters.PatternCenterYPu,
                        newDetectorDistancePu);

                }
                else
                {
                    // For example, with a start center of (50,40) and a movement of (20,-50), the
                    // new point is (70,-10), which the clamps below turn into (70,0).
                    var movement = position - startMousePosition;
                    var newEbspPatternCenterDisplayPoint = startPatternCenterDisplayPoint + movement;
                    // The clamps keep the center inside the displayed image, from 0 to its width
                    // and height.
                    if (newEbspPatternCenterDisplayPoint.X < 0)
                    { newEbspPatternCenterDisplayPoint.X = 0; }
                    if (newEbspPatternCenterDisplayPoint.Y < 0)
                    { newEbspPatternCenterDisplayPoint.Y = 0; }
                    if (newEbspPatternCenterDisplayPoint.X > displayImageSize.Width)
                    { newEbspPatternCenterDisplayPoint.X = displayImageSize.Width; }
                    if (newEbspPatternCenterDisplayPoint.Y > displayImageSize.Height)
                    { newEbspPatternCenterDisplayPoint.Y = displayImageSize.Height; }

                    var patternCenterPoint = EbsdProjectionParameters.GetPatternCenterFromDisplayPoint(newEbspPatternCenterDisplayPoint, displayImageSize);

                    // The detector distance is kept as it is while the center moves.
                    imageViewer.ProjectionParameters = new EbsdProjectionParameters(patternCenterPoint, imageViewer.ProjectionParameters.DetectorDistancePu);
                }
            }


            // Stored after every event, so the next scaling step is measured from this position.
            previousMousePosition = position;
        }

        public override void MouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Extra presses of a multi-click return early and start no new drag.
            if (e.ClickCount > 1)
            { return; }

            EbsdImageViewer imageViewer = this.ImageViewer as EbsdImageViewer;
            if (this.EditorVisual == null || imageViewer == null ||
                imageViewer.ProjectionParameters == null ||
                imageViewer.CurrentlyShowingPatternCenter == false)
            { return; }

            Rect rect = (Rect)imageViewer.GetValue(ImageViewer.ImageRectangleProperty);
            Size displayImageSize = new Size(rect.Width, rect.Height);

            // canMove comes from the latest hover test, so a press away from the center starts
            // nothing.
            if (this.canMove)
            {
                this.startMousePosition = GetTransformedPosition(e.GetPosition(this.EditorVisual));
                this.previousMousePosition = this.startMousePosition;
                this.startPatternCenterDisplayPoint = imageViewer.ProjectionParameters.GetPatternCenterDisplayPoint(displayImageSize);
                this.isMoving = true;
                // Capture keeps move and up events coming while the cursor is outside the viewer,
                // so MouseUp can still end the drag.
                this.ImageViewer.CaptureMouse();
            }
        }

        public override void MouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Releases capture only when MouseDown took it.
            if (this.isMoving)
            {
                this.isMoving = false;
                this.ImageViewer.ReleaseMouseCapture();
            }
        }

        public override void MouseDoubleClick(System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        public override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (!this.CanChangeDetectorDistance)
            { return; }

            EbsdImageViewer imageViewer = this.ImageViewer as EbsdImageViewer;
            if (this.EditorVisual == null || imageViewer == null ||
                imageViewer.ProjectionParameters == null ||
                imageViewer.CurrentlyShowingPatternCenter == false)
            { return; }

            // A standard wheel notch has a Delta of 120, which gives a factor of 1.1; a notch the
            // other way gives 0.9.
            var newDetectorDistancePu = imageViewer.ProjectionParameters.DetectorDistancePu * (1 + e.Delta / 1200.0);
            imageViewer.ProjectionParameters = new EbsdProjectionParameters(
                imageViewer.ProjectionParameters.PatternCenterXPu,
                imageViewer.ProjectionParameters.PatternCenterYPu,
                newDetectorDistancePu);
        }
    }
}

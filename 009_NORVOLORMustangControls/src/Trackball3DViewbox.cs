/*
 * Wraps a single child and turns mouse input into rotation, zoom and pan values exposed as the
 * RotationOrientation, ZoomPercent, ShiftXPixels and ShiftYPixels dependency properties. A
 * transparent Border is kept behind the child so the whole area receives mouse events. A press
 * inside the bounds captures the mouse, and moves while captured are routed by button and modifier
 * keys to Rotate, Zoom or Pan. Mouse rotation is recomputed from the orientation and position
 * saved at the press, while zoom and pan accumulate from the previous move. CanRotate, CanZoom and
 * CanPan each switch off one kind of change.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Windows.Media;
using System.Windows.Media.Media3D;

using NORVOLOR.Mustang.MathsLibrary;
using NORVOLOR.Mustang.Data.Ebsd;

namespace NORVOLOR.Mustang.Controls
{   
    // A version of a viewbox that allows a 3D world to be rotated using a trackball.
    public class Trackball3DViewbox : Decorator
    {    
        #region Dependency Properties {

        public static readonly DependencyProperty RotationOrientationProperty =
            DependencyProperty.Register("RotationOrientation", typeof(Euler), typeof(Trackball3DViewbox),
            new FrameworkPropertyMetadata(new Euler(0.78, 0.78, 0.78)));
        public Euler RotationOrientation
        {
            get { return (Euler)GetValue(RotationOrientationProperty); }
            set { SetValue(RotationOrientationProperty, value); }
        }

        public static readonly DependencyProperty ZoomPercentProperty =
            DependencyProperty.Register("ZoomPercent", typeof(double), typeof(Trackball3DViewbox), new FrameworkPropertyMetadata(100.0));
        public double ZoomPercent
        {
            get { return (double)GetValue(ZoomPercentProperty); }
            set { SetValue(ZoomPercentProperty, value); }
        }

        public static readonly DependencyProperty ShiftXPixelsProperty =
            DependencyProperty.Register("ShiftXPixels", typeof(double), typeof(Trackball3DViewbox), new FrameworkPropertyMetadata(0.0));
        public double ShiftXPixels
        {
            get { return (double)GetValue(ShiftXPixelsProperty); }
            set { SetValue(ShiftXPixelsProperty, value); }
        }

        public static readonly DependencyProperty ShiftYPixelsProperty =
            DependencyProperty.Register("ShiftYPixels", typeof(double), typeof(Trackball3DViewbox), new FrameworkPropertyMetadata(0.0));
        public double ShiftYPixels
        {
            get { return (double)GetValue(ShiftYPixelsProperty); }
            set { SetValue(ShiftYPixelsProperty, value); }
        }

        public static readonly DependencyProperty CanRotateProperty =
            DependencyProperty.Register("CanRotate", typeof(bool), typeof(Trackball3DViewbox), new FrameworkPropertyMetadata(true));
        public bool CanRotate
        {
            get { return (bool)GetValue(CanRotateProperty); }
            set { SetValue(CanRotateProperty, value); }
        }

        public static readonly DependencyProperty CanZoomProperty =
            DependencyProperty.Register("CanZoom", typeof(bool), typeof(Trackball3DViewbox), new FrameworkPropertyMetadata(true));
        public bool CanZoom
        {
            get { return (bool)GetValue(CanZoomProperty); }
            set { SetValue(CanZoomProperty, value); }
        }

        public static readonly DependencyProperty CanPanProperty =
            DependencyProperty.Register("CanPan", typeof(bool), typeof(Trackball3DViewbox), new FrameworkPropertyMetadata(true));
        public bool CanPan
        {
            get { return (bool)GetValue(CanPanProperty); }
            set { SetValue(CanPanProperty, value); }
        }

        #endregion } Dependency Properties

        /// <summary>
        /// The border is created in the constructor and is visual child 0; the decorated Child,
        /// when present, is child 1 and is drawn above it.
        /// </summary>
        protected override int VisualChildrenCount
        {
        	get { return Child != null ? 2 : 1; }
        }
        protected override Visual GetVisualChild(int index)
        {
			if (Child != null)
			{
				if (index == 0) return border;
				else if (index == 1) return Child;
				throw new ArgumentOutOfRangeException("index", index, "Argument out of range");
			}
			if (index == 0) return border;
			throw new ArgumentOutOfRangeException("index", index, "Argument out of range");
        }
        protected override Size ArrangeOverride(Size arrangeSize)
        {
			UIElement child = Child;
            if (child != null) child.Arrange(new Rect(arrangeSize));
            // Both children get the full arrangement rectangle, so the border covers the same area
            // as the child.
            border.Arrange(new Rect(arrangeSize));
            return arrangeSize;
        }

		private System.Windows.Controls.Border border;
		
        public Trackball3DViewbox()
        {        	
            border = new Border();
            border.Background = Brushes.Transparent; // so the entire border can receive mouse events
            AddVisualChild(border);
        }
        
		private UIElement GetMouseInteractionElement()
		{
			// Mouse positions and bounds are taken relative to the child when there is one,
			// otherwise relative to this decorator.
			return Child != null ? Child : this;
		}
		private static bool ControlKeyIsDown()
		{
			return (Keyboard.Modifiers & ModifierKeys.Control) != 0;
		}
		private static bool AltKeyIsDown()
		{
			return (Keyboard.Modifiers & ModifierKeys.Alt) != 0;
		}
        private Point mouseDownPosition;
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            UIElement fe = GetMouseInteractionElement();
            mouseDownPosition = e.GetPosition(fe);
        	
            // Only presses inside the element's render bounds start an interaction, and capture is
            // taken only if nothing else already holds it.
            if (mouseDownPosition.X >= 0 && mouseDownPosition.Y >= 0
            	&& mouseDownPosition.X <= fe.RenderSize.Width && mouseDownPosition.Y <= fe.RenderSize.Height)
	        {
	            mouseDownOrientation = RotationOrientation;
	            previousMousePosition = mouseDownPosition;
	
	            if (Mouse.Captured == null) Mouse.Capture(this, CaptureMode.Element);
	        }
        }
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            // Releasing capture ends the drag, so later moves fail the IsMouseCaptured test.
            if (IsMouseCaptured) Mouse.Capture(this, CaptureMode.None);
        }
        /// <summary>
        /// Orientation at the press, reused by every rotation step of the drag.
        /// </summary>
        private Euler mouseDownOrientation;
        private Point previousMousePosition;
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (IsMouseCaptured)
            {
                Point currentMousePosition = e.GetPosition(GetMouseInteractionElement());
                // Identical positions are skipped, which also avoids a zero-length rotation.
                if (currentMousePosition != previousMousePosition)
                {
                	if (e.LeftButton == MouseButtonState.Pressed)
                	{
						if (ControlKeyIsDown())
						{
							Zoom(previousMousePosition, currentMousePosition);
						}
						else if (AltKeyIsDown())
						{
							Pan(previousMousePosition, currentMousePosition);
						}
						else
						{
							// Rotation uses the press position and orientation rather than the
							// last move, so returning the mouse to the press point restores the
							// press orientation.
							Rotate(mouseDownOrientation, mouseDownPosition, currentMousePosition);
						}
                	}
                	else if (e.RightButton == MouseButtonState.Pressed)
					{
                		Zoom(previousMousePosition, currentMousePosition);
					}
                	else if (e.MiddleButton == MouseButtonState.Pressed)
					{
                		Pan(previousMousePosition, currentMousePosition);
					}
                    
                    // Updated after handling so Zoom and Pan see only the movement since the last
                    // event.
                    previousMousePosition = e.GetPosition(GetMouseInteractionElement());
                }
            }
        }
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            Point point = e.GetPosition(GetMouseInteractionElement());
            // The wheel becomes a vertical drag of point.Y * Delta / 1200 pixels. Example: Delta
            // 120 at y 200 gives toPoint y 220; with 400 as the smaller side, Zoom adds 20 / 400 *
            // 500 = 25 percent.
            Point toPoint = new Point(point.X, point.Y * (1 + e.Delta / 1200.0));
            Zoom(point, toPoint);
        }
        
        /// <summary>
        /// Rotate the displayed world programmatically, not by mouse movement.
        /// </summary>
        /// <param name="rotationAxis">Axis of rotation</param>
        /// <param name="rotationAngleRad">Angle of rotation in radians</param>
        public void ManualRotation(Vector3D rotationAxis, double rotationAngleRad)
        {
        	// Rotates from the current orientation, unlike mouse rotation, which starts from the
        	// press orientation.
        	RotationOrientation = RotateCoordinateSystem(RotationOrientation, rotationAxis, rotationAngleRad);
        }
        
        /// <summary>
        /// Simulates rotating an orientation.
        /// </summary>
        private static Euler RotateCoordinateSystem(Euler originalOrientation, Vector3D rotationAxis, double rotationAngleRad)
        {
			// The orientation matrix is inverted, each of its vectors is passed through ConeVector
			// with the normalised axis and angle, and the rebuilt matrix is inverted back before
			// conversion to Euler angles. Vector3D is a struct, so normalising the axis here
			// leaves the caller's value unchanged.
			Matrix3D originalMatrix = originalOrientation.OrientationMatrix;
			originalMatrix.Invert();

			rotationAxis.Normalize();

			Vector3D[] vectors = Math3DUtilities.VectorsFromMatrix(originalMatrix);

			for (int i = 0; i < vectors.Length; ++i)
				vectors[i] = Math3DUtilities.ConeVector(rotationAxis, vectors[i], rotationAngleRad);

			Matrix3D a = Math3DUtilities.MatrixFromVectors(vectors);
			a.Invert();
			return new Euler(a);
        }
        
        /// <summary>
        /// Project a (normalised) width,height screen coordinate onto the trackball.
        /// </summary>
        private static Vector3D ProjectToTrackball(double width, double height, Point point)
        {
            // Maps the element to [-1, 1] on both axes with y pointing up, then lifts the point
            // onto the unit sphere; points outside the unit circle get z 0 and land on its rim
            // after normalising. Example: the centre gives (0, 0, 1); the top-left corner gives x
            // -1, y 1, d -1, so z is 0 and the result is about (-0.707, 0.707, 0).
            double x = point.X / (width / 2.0);
            double y = point.Y / (height / 2.0);
            x = x - 1;
            y = 1 - y;
            double d = 1 - x * x - y * y;
            double z = d > 0 ? Math.Sqrt(d) : 0;
            Vector3D vector = new Vector3D(x, y, z);
            vector.Normalize();
            return vector;
        }      

        /// <summary>
        /// Rotates the viewport by the amount defined by fromPosition and toPosition.
        /// </summary>
        private void Rotate(Euler originalOrientation, Point fromPosition, Point toPosition)
        {
        	if (!CanRotate) return;
        	
            Size renderSize = GetMouseInteractionElement().RenderSize;

            Vector3D from = ProjectToTrackball(renderSize.Width, renderSize.Height, fromPosition);
            Vector3D to = ProjectToTrackball(renderSize.Width, renderSize.Height, toPosition);

            // Parallel vectors give a zero cross product and no defined axis, so the press
            // orientation is restored instead.
            Vector3D cross = Vector3D.CrossProduct(to, from);
            if (cross.LengthSquared == 0)
            {
                RotationOrientation = originalOrientation;
                return;
            }
            // AngleBetween returns degrees, which are converted to radians below; the sign goes
            // with the to × from order of the axis.
            double angle = -Vector3D.AngleBetween(to, from);

            RotationOrientation = RotateCoordinateSystem(originalOrientation, cross, angle * (Math.PI / 180.0));
        }
        
        /// <summary>
        /// zooms the viewport by the the amount defined by fromPosition and toPosition
        /// </summary>
        private void Zoom(Point fromPosition, Point toPosition)
        {
        	if (!CanZoom) return;
        	
            double deltaX = toPosition.X - fromPosition.X;
            double deltaY = toPosition.Y - fromPosition.Y;

            // The larger of the two offsets drives zoom with its sign, so moving right or down
            // raises ZoomPercent and moving left or up lowers it.
            double zoomDelta = deltaX;
            if (Math.Abs(deltaY) > Math.Abs(deltaX)) zoomDelta = deltaY;

            // Scaled by the smaller side of the control: a 40-pixel move on a 400-pixel side adds
            // 50 percent. Results of 5 or less are discarded, leaving ZoomPercent unchanged.
            double zoomPercent = ZoomPercent + zoomDelta / Math.Min(ActualWidth, ActualHeight) * 500;
            if (zoomPercent > 5) ZoomPercent = zoomPercent;
        }
        
        /// <summary>
        /// Shifts the viewport by the amount defined by fromPosition and toPosition.
        /// </summary>
        private void Pan(Point fromPosition, Point toPosition)
        {
        	if (!CanPan) return;
        	
            // Adds raw pixel offsets, so the shift follows the mouse one to one.
            ShiftXPixels += toPosition.X - fromPosition.X;
            ShiftYPixels += toPosition.Y - fromPosition.Y;
        }
    }    
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    /// <summary>
    /// Immutable line from start to end in image coordinates; every operation returns a new
    /// instance.
    /// </summary>
    public class LineObliqueRectHelper
    {
        /// <summary>
        /// Start of the line
        /// </summary>
        private Point start;

        /// <summary>
        /// End of the line
        /// </summary>
        private Point end;

        /// <summary>
        /// Line vector
        /// </summary>
        private Vector vector;

        /// <summary>
        /// Angle in radians
        /// </summary>
        private double theta;

        /// <summary>
        /// Coefficient A from the standard equation Ax + By = C
        /// </summary>
        private double coefficientA;

        /// <summary>
        /// Coefficient B from the standard equation Ax + By = C
        /// </summary>
        private double coefficientB;

        /// <summary>
        /// Coefficient C from the standard equation Ax + By = C
        /// </summary>
        private double coefficientC;

        private Rect startDragBox;

        private Rect endDragBox;

        private Rect centreDragBox;

        /// <summary>
        /// The radius of the drag box at the ends of the line. Simple area that can be used to identify the end point.
        /// </summary>
        public static double DragBoxSize
        {
            get
            {
                // The box side is fixed in the same units as the points. The drag box hit tests
                // below use the tolerance argument, not this size.
                return 0.02;
            }
        }

        /// <summary>
        /// Constructor for the line
        /// </summary>
        public LineObliqueRectHelper(Point start, Point end)
        {
            this.start = start;
            this.end = end;

            vector = new Vector(end.X - start.X, end.Y - start.Y);
            theta = Math.Atan2(vector.Y, vector.X);
            // A = dy and B = -dx, so (A, B) is normal to the line. C puts the start point on the
            // line; the end then follows.
            coefficientA = vector.Y;
            coefficientB = start.X - end.X;
            coefficientC = coefficientA * this.start.X + coefficientB * this.start.Y;
            Vector halfVector = vector / 2.0;
            Point halfVectorPoint = new Point(this.start.X + halfVector.X, this.start.Y + halfVector.Y);
            
            double halfDragBoxSize = DragBoxSize / 2.0;
            // Each box is centred on its point. For the start (1, 1) this gives a box from (0.99,
            // 0.99) to (1.01, 1.01).
            startDragBox = new Rect(new Point(this.start.X - halfDragBoxSize, this.start.Y - halfDragBoxSize), new Size(DragBoxSize, DragBoxSize));
            endDragBox = new Rect(new Point(this.end.X - halfDragBoxSize, this.end.Y - halfDragBoxSize), new Size(DragBoxSize, DragBoxSize));
            centreDragBox = new Rect(new Point(halfVectorPoint.X - halfDragBoxSize, halfVectorPoint.Y - halfDragBoxSize), new Size(DragBoxSize, DragBoxSize));
        }

        /// <summary>
        /// Gets the start point
        /// </summary>
        public Point Start
        {
            get { return start; }
        }

        /// <summary>
        /// Gets the end point
        /// </summary>
        public Point End
        {
            get { return end; }
        }

        /// <summary>
        /// Gets the vector associated with the line.
        /// </summary>
        public Vector Vector
        {
            get { return vector; }
        }

        /// <summary>
        /// Gets the angle of the line compared to the positve x axis in radians.
        /// </summary>
        public double Angle_radians
        {
            get { return theta; }
        }

        /// <summary>
        /// Takes a line and creates an offset line from it. 
        /// </summary>
        /// <param name="orthogonalOffset">Distance to move from the orignal line in the shortest direction possible.</param>
        /// <returns>An offset line from this line.</returns>
        /// <remarks>
        /// Two points between 0,0 and 1,1 are +0.5 offset apart (forming a 45 degree line).
        /// Two points between 0,1 and 1,0 are -0.5 offset apart (forming -45 degree line).
        /// </remarks>
        public LineObliqueRectHelper GenerateOffsetLine(double orthogonalOffset)
        {
            double sin = Math.Sin(theta);
            double cos = Math.Cos(theta);
            // The offset is along the normal (-sin, cos). For a horizontal line an offset of 2
            // adds 2 to Y.
            Vector offsetPointDiff = new Vector(sin * orthogonalOffset, cos * orthogonalOffset);
            return new LineObliqueRectHelper( new Point(Start.X - offsetPointDiff.X, Start.Y + offsetPointDiff.Y),
                                       new Point(End.X - offsetPointDiff.X, End.Y + offsetPointDiff.Y));
        }

        /// <summary>
        /// Determines if a point is on the line.
        /// </summary>
        /// <param name="point">The point to check</param>
        /// <param name="tolerance">How far within the line the point must be to be rendered on the line (simple area around the line compare to an point of 0,0 area)</param>
        /// <returns>True if the point can be considered on the line</returns>
        public bool IsPointOnLine(Point point, double tolerance)
        {
            // The bounding-box test cuts the infinite line down to the segment, with tolerance
            // slack on each side.
            return IsInBoundsOfLine(point, tolerance) && DistanceFromTheLine(point) < tolerance;
        }

        /// <summary>
        /// Returns the distance of the point away from the line.
        /// </summary>
        /// <param name="point">Point to determine the distance from.</param>
        /// <returns>The distance of the point from the line. If point is on this line, this method will return 0.</returns>
        public double DistanceFromTheLine(Point point)
        {
            // A zero-length line would give a 0 denominator, so the distance to the start point is
            // returned instead.
            if (vector.X == 0.0 && vector.Y == 0.0)
            {
                Vector pointToStartThePoint = new Vector(point.X - start.X, point.Y - start.Y);
                return pointToStartThePoint.Length;
            }

            // See http://www.intmath.com/Plane-analytic-geometry/5_Distance-point-line.php if interested about how this code was built
            double numerator = Math.Abs(coefficientA * point.X + coefficientB * point.Y - coefficientC);

            double denominator = Math.Sqrt(coefficientA * coefficientA + coefficientB * coefficientB);

            return Math.Abs(numerator / denominator);
        }

        private bool IsInBoundsOfLine(Point cursorPos, double tolerance)
        {
            double maxX = Math.Max(start.X, end.X);
            double maxY = Math.Max(start.Y, end.Y);
            double minX = Math.Min(start.X, end.X);
            double minY = Math.Min(start.Y, end.Y);

            // The comparisons are strict, so a point exactly tolerance past a bound is out.
            return cursorPos.X < maxX + tolerance && cursorPos.X > minX - tolerance &&
                   cursorPos.Y < maxY + tolerance && cursorPos.Y > minY - tolerance;
        }

        /// <summary>
        /// Determines if a given point lies within a drag box at the beginning of this line.
        /// </summary>
        /// <param name="point">Cursor position to check against</param>
        /// <param name="tolerance">How far within the box you have to be to be considered at the start of the line.</param>
        /// <returns>True if the point is at the start of the line, false otherwise.</returns>
        public bool IsPointAtStartOfLine(Point point, double tolerance)
        {
            return IsPointOnLine(point, startDragBox, tolerance);
        }

        /// <summary>
        /// Determines if a given point lies within a drag box at the beginning of this line.
        /// </summary>
        /// <param name="point">Cursor position to check against</param>
        /// <param name="tolerance">How far within the box you have to be to be considered at the end of the line.</param>
        /// <returns>True if the point is at the end of the line, false otherwise.</returns>
        public bool IsPointAtEndOfLine(Point point, double tolerance)
        {
            return IsPointOnLine(point, endDragBox, tolerance);
        }

        /// <summary>
        /// Determines if a given point lies within a drag box at the beginning of this line.
        /// </summary>
        /// <param name="point">Cursor position to check against</param>
        /// <param name="tolerance">How far within the box you have to be to be considered at the centre of the line.</param>
        /// <returns>True if the point is at the centre of the line, false otherwise.</returns>
        public bool IsPointOnCentreOfLine(Point point, double tolerance)
        {
            return IsPointOnLine(point, centreDragBox, tolerance);
        }

        /// <summary>
        /// Only the box centre is used; the hit area is a square reaching tolerance from the
        /// centre, boundaries inclusive.
        /// </summary>
        private static bool IsPointOnLine(Point point, Rect dragBox, double tolerance)
        {
            Point dragBoxCenter = new Point(dragBox.Left + dragBox.Width / 2.0,
                                            dragBox.Top + dragBox.Height / 2.0);

            bool xWithinRange = point.X >= dragBoxCenter.X - tolerance && point.X <= dragBoxCenter.X + tolerance;
            bool yWithinRange = point.Y >= dragBoxCenter.Y - tolerance && point.Y <= dragBoxCenter.Y + tolerance;
            return xWithinRange && yWithinRange;
        }

        /// <summary>
        /// Rotates the current line around its centre.
        /// </summary>
        /// <param name="absoluteAngleRadians">angle to rotate around in radians.</param>
        /// <returns>A vector that rotates by the given angle.</returns>
        /// <remarks>
        /// 1. As C# I think rotating positive degrees goes clockwise in the XY realm instead of anticlockwise.
        /// 2. This does not crop the resulting boxes. Only rotate about it if it is a valid crop.
        /// </remarks>
        public LineObliqueRectHelper GenerateRotatedLine(double absoluteAngleRadians)
        {
            // The rotation is by the difference from the current angle, so the result has the
            // absolute angle given. Its length and centre are unchanged.
            double relativeAngleToRotate = absoluteAngleRadians - Angle_radians;

            // Find out where the centre is so we can cross it during the rotation
            double centreX = (this.start.X + this.end.X) / 2.0;
            double centreY = (this.start.Y + this.end.Y) / 2.0;

            // Calculate the rotation of points independently for maximum simplicity (rotation works from centre)
            double newStartX = centreX + ((this.start.X - centreX) * Math.Cos(relativeAngleToRotate)) - ((this.start.Y - centreY) * Math.Sin(relativeAngleToRotate));
            double newStartY = centreY + ((this.start.X - centreX) * Math.Sin(relativeAngleToRotate)) + ((this.start.Y - centreY) * Math.Cos(relativeAngleToRotate));

            double newEndX = centreX + ((this.end.X - centreX) * Math.Cos(relativeAngleToRotate)) - ((this.end.Y - centreY) * Math.Sin(relativeAngleToRotate));
            double newEndY = centreY + ((this.end.X - centreX) * Math.Sin(relativeAngleToRotate)) + ((this.end.Y - centreY) * Math.Cos(relativeAngleToRotate));

            return new LineObliqueRectHelper(new Point(newStartX, newStartY), new Point(newEndX, newEndY));
        }

        /// <summary>
        /// The line is cropped as needed for maximum size without cutting off the bounds of the image.
        /// </summary>
        /// <param name="imageRect">The rectangle of the image</param>
        /// <returns>A new <see cref="LineObliqueRectHelper"/> shortered as required</returns>
        public LineObliqueRectHelper GenerateCroppedRotatedLine(Rect imageRect)
        {
            // Start point
            LineObliqueRectHelper start = RotatedLineInterceptsRectangle(this.start, imageRect);
            LineObliqueRectHelper end = RotatedLineInterceptsRectangle(this.end, imageRect);
            if (start != null && end != null)
            {
                // Selct the lesser angle
                if (Math.Abs(end.Angle_radians) < Math.Abs(start.Angle_radians))
                    return end;
                else
                    return start;
            }
            else if (start != null)
            {
                return start;
            }
            else if(end != null)
            {
                return end;
            }
            return null;
        }

        private LineObliqueRectHelper RotatedLineInterceptsRectangle(Point lineEnd, Rect imageRect)
        {
            // If the ends of the line is outside the image, shorten the line.
            if (lineEnd.Y < imageRect.Bottom && lineEnd.Y > imageRect.Top)
            {
                if (lineEnd.X < imageRect.Left)
                {
                    // Intercepts with left edge.
                    return CalculateNewShortenLine(imageRect.TopLeft, imageRect.BottomLeft);
                }
                else if (lineEnd.X > imageRect.Right)
                {
                    // Intercepts with right edge.
                    return CalculateNewShortenLine(imageRect.TopRight, imageRect.BottomRight);
                }
            }
            // Edge of line cropped on vertical axis of the rectangle.
            else if (lineEnd.X > imageRect.Left && lineEnd.X < imageRect.Right)
            {
                if (lineEnd.Y < imageRect.Top)
                {
                    // Intercepts with top edge
                    return CalculateNewShortenLine(imageRect.TopLeft, imageRect.TopRight);
                }
                else if (lineEnd.Y > imageRect.Bottom)
                {
                    // Intercepts with bottom edge
                    return CalculateNewShortenLine(imageRect.BottomLeft, imageRect.BottomRight);
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the Length of the vector associated with this line.
        /// </summary>
        /// <param name="lineLength">The length of the line to give this line.</param>
        /// <returns>a new line where the length is increased in the negative and postive direction from the original line centre by half of the length of the argument. 
        /// The direction of the line is kept constant</returns>
        public LineObliqueRectHelper GenerateExtendedLine(double lineLength)
        {
            // Need half the distance because the lines expand out on both sides. The difference in length is of concern, not its absolute length.
            double distance = (lineLength - this.Vector.Length) / 2.0;

            // 1. Convert to Direction vector
            // 2. Scale to the correct amount (from centre on start/end line) to a point
            // 3. Add negative to origial position result
            Vector unitVector = new Vector(this.Vector.X, this.Vector.Y);
            // Normalize on a zero-length vector gives NaN components, so the result of extending a
            // degenerate line is NaN.
            unitVector.Normalize();
            double offsetX = distance * unitVector.X;
            double offsetY = distance * unitVector.Y;

            Point newStart = new Point(Start.X - offsetX, Start.Y - offsetY);
            Point newEnd = new Point(End.X + offsetX, End.Y + offsetY);
            return new LineObliqueRectHelper(newStart, newEnd);
        }

        /// <summary>
        /// Creates a new cropped line based upon the orignal line, and the boundaries of the given image.
        /// </summary>
        /// <param name="imageRect">The size of the image the coordinates are relative to</param>
        /// <returns>A new <see cref="LineObliqueRectHelper"/> cropped to the image.</returns>
        /// <remarks>As obtained from http://mathworld.wolfram.com/Line-LineIntersection.html:</remarks>
        public LineObliqueRectHelper GenerateCroppedLine(Rect imageRect)
        {
            Point newStart = this.start;
            Point newEnd = this.end;

            // The filter is lazy, so every findClosestPoint call repeats the intersections. The
            // 1E-9 slack keeps intersections exactly on an edge.
            IEnumerable<Point> onScreenInterceptions = new List<Point>()
            {
                CalculateInterceptionPoint(imageRect.TopLeft, imageRect.BottomLeft),
                CalculateInterceptionPoint(imageRect.TopRight, imageRect.BottomRight),
                CalculateInterceptionPoint(imageRect.TopLeft, imageRect.TopRight),
                CalculateInterceptionPoint(imageRect.BottomLeft, imageRect.BottomRight)
            }.Where(n => ContainsPoint(n, imageRect, 1E-9));

            // If there are points outside the visible screen area...
            if (!imageRect.Contains(newStart))
            {
                // An end that is already inside is kept, so only outside ends move to the nearest
                // edge intersection.
                newStart = findClosestPoint(newStart, onScreenInterceptions);
            }
            // ...and at the other end.
            if (!imageRect.Contains(newEnd))
            {
                newEnd = findClosestPoint(newEnd, onScreenInterceptions);
            }

            return new LineObliqueRectHelper(newStart, newEnd);
        }

        private static Point findClosestPoint(Point point, IEnumerable<Point> onScreenInterceptions)
        {
            // With no candidates the point itself is returned, so a line missing the rectangle
            // stays uncropped.
            Point closestPoint = point;
            double closestDistance = double.MaxValue;
            foreach (var pt in onScreenInterceptions)
            {
                double distance = CalculateDistance(point, pt);
                if (closestDistance > distance)
                {
                    closestDistance = distance;
                    closestPoint = pt;
                }
            }
            return closestPoint;
        }

        internal static double CalculateDistance(Point p1, Point p2)
        {
            double dx = p2.X - p1.X;
            double dy = p2.Y - p1.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        private static bool ContainsPoint(Point point, Rect image, double tolerance)
        {
            if (double.IsNaN(point.X) || double.IsNaN(point.Y) ||
                double.IsInfinity(point.X) || double.IsInfinity(point.Y))
            {
                return false;
            }

            return point.X > image.Left - tolerance && point.X < image.Right + tolerance &&
                   point.Y > image.Top - tolerance && point.Y < image.Bottom + tolerance;
        }

        private Point CalculateInterceptionPoint(Point boundaryStart, Point boundaryEnd)
        {
            // Intercepting line
            Vector boundaryVector = new Vector(boundaryEnd.X - boundaryStart.X, boundaryEnd.Y - boundaryStart.Y);

            // Parametric intersection of the two lines.
            double denominator = vector.X * boundaryVector.Y - boundaryVector.X * vector.Y;
            // The parameter is measured along this line from start: 0 is start and 1 is end, and
            // values outside 0 to 1 are still returned.
            double parameter = ((boundaryStart.X - start.X) * boundaryVector.Y - (boundaryStart.Y - start.Y) * boundaryVector.X) / denominator;

            // Calculate line interception point
            double x = start.X + parameter * vector.X;
            double y = start.Y + parameter * vector.Y;
            return new Point(x, y);
        }

        private LineObliqueRectHelper CalculateNewShortenLine(Point boundaryStart, Point boundaryEnd)
        {
            double interceptionX, interceptionY;

            double centreX = (start.X + end.X) / 2.0;
            double centreY = (start.Y + end.Y) / 2.0;
            // A vertical boundary gives a fixed X and a horizontal one a fixed Y. The other
            // coordinate is where a circle about the centre, with half the line length as radius,
            // meets that boundary.
            if (boundaryStart.X == boundaryEnd.X)
            {
                // Cropped on the x-axis.
                interceptionX = boundaryStart.X;
                // Only the positive root is taken, so the new end always lies below the centre. If
                // the boundary is further than half the length the root gives NaN.
                interceptionY = Math.Sqrt((vector.LengthSquared / 4.0) - Math.Pow(centreX - interceptionX, 2.0)) + centreY;
            }
            else
            {
                // Cropped on the y-axis
                interceptionY = boundaryStart.Y;
                interceptionX = Math.Sqrt((vector.LengthSquared / 4.0) - Math.Pow(centreY - interceptionY, 2.0)) + centreX;
            }

            Vector translationVector = new Vector(interceptionX - centreX, interceptionY - centreY);
            // The new start mirrors the intercept through the centre, so the length and centre
            // stay and the angle changes.
            return new LineObliqueRectHelper(new Point(centreX - translationVector.X, centreY - translationVector.Y), new Point(interceptionX, interceptionY));
        }


    }
}

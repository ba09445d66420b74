/*
 * Describes a grid of points in rows: each row has LineSteps points spaced by LineStep, each next
 * row starts StepNextLine further on, and odd rows of a hexagon grid shift by half a step. The
 * three constructors differ in how StepNextLine is derived; each validates the counts and then
 * checks the final point against ValidPositionArea after all fields are set. PositionAt numbers
 * points row by row, always forward, while CreateLines turns each row into a LineScanShape with
 * this shape's over-scan and reverses alternate rows when ScanDirection is Alternating.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Runtime.Serialization;
    using System.Windows;

    /// <summary>
    /// A rectangular scan shape.
    /// A rectangle has a start location (<see cref="P:ScanShapeBase.Offset"/>),
    /// and can only be rectangular.
    /// Each line is drawn starting on the left hand side,
    /// and direction can do a quick turn to the next line.
    /// </summary>
    [DataContract(Name = "RectangleScanShape", Namespace = "http://beamcontrol.example/beamcontrol/scanshapes")]
    [DebuggerDisplay("\\{ Offset: {Offset}, Points: {Points} \\}")]
    public class RectangleScanShape : ScanShapeBase, IRectangleScanShape
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RectangleScanShape"/> class.
        /// </summary>
        protected RectangleScanShape() : base() { }

        /// <summary>
        /// Row spacing is taken as given, so it need not be perpendicular to line_step or match its
        /// length.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "keep it like this for now")]
        public RectangleScanShape(
            Point offset,
            Vector line_step,
            int line_points,
            Vector step_next_line,
            int line_count,
            Direction scanDirection = Direction.Same) : base(offset)
        {
            // Zero counts are allowed and make an empty shape whose EndPoint falls back to Offset.
            if (line_points < 0)
            {
                throw new ArgumentException("number of points should be 0 or more", "line_points");
            }
            if (line_count < 0)
            {
                throw new ArgumentException("number of lines should be 0 or more", "line_count");
            }

            this.PolygonType = PolygonType.Rectangle;
            this.LineStep = line_step;
            this.LineCount = line_count;
            this.StepNextLine = step_next_line;
            this.LineSteps = line_points;
            this.ScanDirection = scanDirection;

            // Runs last because EndPoint reads LineCount, LineSteps, LineStep, StepNextLine and
            // PolygonType through PositionAt; the point tested is the last indexed one, the final
            // row's last point.
            if (!ValidPositionArea.Contains(this.EndPoint))
            {
                throw new ArgumentException("The endpoint needs to be within 0.0 .. 1.0");
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "keep it like this for now")]
        public RectangleScanShape(
            Point offset,
            Vector line_step,
            int line_points,
            double Δnext_line,
            int line_count,
            Direction scanDirection = Direction.Same) : base(offset)
        {
            if (line_points < 0)
            {
                throw new ArgumentException("number of points should be 0 or more", "line_points");
            }
            if (line_count < 0)
            {
                throw new ArgumentException("number of lines should be 0 or more", "line_count");
            }

            this.PolygonType = PolygonType.Rectangle;
            this.LineStep = line_step;
            this.LineCount = line_count;
            this.LineSteps = line_points;
            this.ScanDirection = scanDirection;

            // (-y, x) is line_step turned by 90 degrees; for line_step (0.01, 0) and Δnext_line
            // 0.02 it gives (0, 0.01), normalized to (0, 1), so StepNextLine becomes (0, 0.02).
            Vector normalRightSideOfStep = new Vector(-line_step.Y, line_step.X); // normal to the hyperplane spanned by the line_step vector
            // Normalize divides by the length, so a zero line_step is caught here and gives a zero
            // StepNextLine, putting every row at Offset.
            if (normalRightSideOfStep.Length > 0)
            {
                normalRightSideOfStep.Normalize();
                this.StepNextLine = Δnext_line * normalRightSideOfStep;
            }
            else
            {
                this.StepNextLine = new Vector();
            }

            if (!ValidPositionArea.Contains(this.EndPoint))
            {
                throw new ArgumentException("The endpoint needs to be within 0.0 .. 1.0");
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "keep it like this for now")]
        public RectangleScanShape(
            Point offset,
            Vector line_step,
            int line_points,
            int line_count,
            PolygonType polygonType,
            Direction scanDirection = Direction.Same) : base(offset)
        {
            if (line_points < 0)
            {
                throw new ArgumentException("number of points should be 0 or more", "line_points");
            }
            if (line_count < 0)
            {
                throw new ArgumentException("number of lines should be 0 or more", "line_count");
            }

            Vector normalForPolygonTypeStep;
            switch (polygonType)
            {
                case PolygonType.Rectangle:
                    // Rectangle rows are spaced by the full length of line_step, giving an equal
                    // pitch in both directions.
                    normalForPolygonTypeStep = new Vector(-line_step.Y, line_step.X); // normal to the hyperplane spanned by the line_step vector
                    break;
                case PolygonType.Hexagon:
                    // √0.75 = √3/2 ≈ 0.866 is the row spacing at which rows shifted by half a step
                    // form equilateral triangles; step (0.01, 0) gives StepNextLine (0, 0.00866).
                    normalForPolygonTypeStep = Math.Sqrt(0.75) * new Vector(-line_step.Y, line_step.X);
                    break;
                // Any other type, Square included, is rejected by this constructor.
                default:
                    throw new ArgumentException("The polygon type for this constructor has to be either Square or Hexagon", "polygonType");
            }

            this.PolygonType = polygonType;
            this.LineStep = line_step;
            this.LineCount = line_count;
            this.LineSteps = line_points;
            this.ScanDirection = scanDirection;
            this.StepNextLine = normalForPolygonTypeStep;

            if (!ValidPositionArea.Contains(this.EndPoint))
            {
                throw new ArgumentException("The endpoint needs to be within 0.0 .. 1.0");
            }
        }

        /// <summary>
        /// The step to be taken between lines.
        /// </summary>
        [DataMember]
        public Vector LineStep { get; protected set; }
        /// <summary>
        /// The step from the start of one line to the start of the next.
        /// </summary>
        [DataMember]
        public Vector StepNextLine { get; protected set; }
        /// <summary>
        /// The number of lines that compose the shape.
        /// </summary>
        [DataMember]
        public int LineCount { get; protected set; }
        /// <summary>
        /// The number of points per line.
        /// </summary>
        [DataMember]
        public int LineSteps { get; protected set; }

        /// <summary>
        /// The first two constructors always set Rectangle; only the third can give Hexagon, which
        /// PositionAt and CreateLines read to shift odd rows.
        /// </summary>
        [DataMember]
        public PolygonType PolygonType { get; protected set; }

        /// <summary>
        /// Same by default; only CreateLines reads it, so the PositionAt order never changes with
        /// it.
        /// </summary>
        [DataMember]
        public Direction ScanDirection { get; protected set; }

        public Point EndPoint
        {
            // For LineCount 3 and LineSteps 4 this is index 11, the fourth point of the third row;
            // with either count zero the index is -1, which passes the bound check and returns
            // Offset.
            get { return this.PositionAt(this.LineCount * this.LineSteps - 1); }
        }

        public override string ToString()
        {
            // InvariantCulture keeps the number format of the point and vectors fixed whatever the
            // current thread culture is.
            return String.Format(CultureInfo.InvariantCulture,
                "RectangleScanShape, Offset {0}, LinePoints: {1}, LineCount: {2}, LineStep: {3}, StepNextLine: {4}, ScanDirection: {5}",
                Offset, this.LineSteps, this.LineCount, this.LineStep, this.StepNextLine, this.ScanDirection);
        }

        /// <summary>
        /// Return the point at the index.
        /// </summary>
        /// <param name="idx">The 0-based index.</param>
        /// <returns>The point at x*step from the start.</returns>
        public sealed override Point PositionAt(int idx)
        {
            // Valid indices run up to LineCount * LineSteps - 1, the same count TotalPoints
            // reports.
            if (idx >= this.LineCount * this.LineSteps)
            {
                throw new ArgumentOutOfRangeException("idx", idx, "idx is larger than the number of points in this rectangle");
            }

            // Guards the division below against a zero LineSteps; only the negative index that
            // EndPoint passes for an empty shape gets here.
            if (LineCount == 0 || LineSteps == 0)
            {
                return Offset;
            }

            // Row-major mapping: with LineSteps 4, idx 9 gives row 2 and position 1, so the point
            // is Offset + 2 * StepNextLine + LineStep.
            int lineIndex = idx / this.LineSteps;
            int idxInLine = idx % this.LineSteps;

            Point point = this.Offset + lineIndex * this.StepNextLine + idxInLine * this.LineStep;

            switch (this.PolygonType)
            {
                case PolygonType.Square:
                case PolygonType.Rectangle:
                    // nothing to do here
                    break;
                case PolygonType.Hexagon:
                    // Odd hexagon rows are shifted half a line step, matching the row offset used
                    // in CreateLines.
                    if (lineIndex % 2 == 1)
                    {
                        point += this.LineStep / 2.0;
                    }
                    break;
                default:
                    throw new InvalidOperationException("Non-supported polygon type");
            }

            return point;
        }

        protected override IEnumerable<ILineScanShape> CreateLines()
        {
            // offset advances by StepNextLine every row and the hexagon shift goes into a copy, so
            // shifts never accumulate.
            Point offset = this.Offset;
            bool moveForward = true;
            for (int l = 0; l < this.LineCount; l++)
            {
                var lineOffset = offset;
                if (PolygonType == PolygonType.Hexagon && (l % 2) == 1)
                {
                    lineOffset += LineStep / 2.0;
                }
                if (moveForward)
                {
                    // Each row becomes a LineScanShape carrying this shape's over-scan; that
                    // constructor checks its end point again, so enumerating can throw
                    // ArgumentException.
                    yield return new LineScanShape(lineOffset, this.LineStep, this.LineSteps, OverScanStart, OverScanEnd);
                }
                else
                {
                    // A reversed row starts at its last point, lineOffset + (LineSteps - 1) *
                    // LineStep, and walks back with the negated step; with LineSteps 4 it starts 3
                    // steps in.
                    yield return new LineScanShape(lineOffset + (this.LineSteps - 1) * this.LineStep, -this.LineStep, this.LineSteps, OverScanStart, OverScanEnd);
                }

                if (this.ScanDirection == Direction.Alternating)
                {
                    // Toggling after each row gives forward, backward, forward for three rows;
                    // with Same every row runs forward.
                    moveForward = !moveForward;
                }
                offset += this.StepNextLine;
            }
        }

        public override int TotalPoints
        {
            // Rows times points per row, without over-scan, which only the generated lines add.
            get { return this.LineCount * this.LineSteps; }
        }

        public override bool Equals(IScanShapeBase other)
        {
            if (other == null)
            {
                return false;
            }
            if (other.GetType() != typeof(RectangleScanShape))
            {
                return false;
            }
            var other_rectangle = (RectangleScanShape)other;
            if (other_rectangle == null)
            {
                return false;
            }
            // Requires the exact type, then compares every field the constructors set along with
            // base state.
            return
                base.Equals(other_rectangle) && other_rectangle.LineStep == this.LineStep && other_rectangle.StepNextLine == this.StepNextLine &&
                other_rectangle.LineCount == this.LineCount && other_rectangle.LineSteps == this.LineSteps &&
                other_rectangle.PolygonType == PolygonType && other_rectangle.ScanDirection == ScanDirection;
        }

        public override int GetHashCode()
        {
            // FNV-1 style mixing over the same properties Equals compares, so equal shapes hash
            // equally.
            int hash = unchecked((int)2166136261); // offset basis
            hash = unchecked(16777619 * hash ^ base.GetHashCode());
            hash = unchecked(16777619 * hash ^ this.LineStep.GetHashCode());
            hash = unchecked(16777619 * hash ^ this.StepNextLine.GetHashCode());
            hash = unchecked(16777619 * hash ^ this.LineCount.GetHashCode());
            hash = unchecked(16777619 * hash ^ this.LineSteps.GetHashCode());
            hash = unchecked(16777619 * hash ^ this.PolygonType.GetHashCode());
            hash = unchecked(16777619 * hash ^ this.ScanDirection.GetHashCode());
            return hash;
        }

        public override object Clone()
        {
            // The initializer can use the protected constructor and setters because it runs inside
            // the class; base state is copied afterwards by PerformnShallowCopy.
            var rectangleScanShape = new RectangleScanShape()
            {
                LineStep = this.LineStep,
                StepNextLine = this.StepNextLine,
                LineSteps = this.LineSteps,
                LineCount = this.LineCount,
                PolygonType = this.PolygonType,
                ScanDirection = this.ScanDirection
            };
            rectangleScanShape.PerformnShallowCopy(this);
            return rectangleScanShape;
        }
    }
}

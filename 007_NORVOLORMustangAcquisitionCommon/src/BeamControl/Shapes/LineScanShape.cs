namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes
{
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Windows;

    /// <summary>
    /// A line, or chord, scan shape.
    /// </summary>
    [DataContract(Name = "LineScanShape", Namespace = "http://beamcontrol.example/beamcontrol/scanshapes")]
    [DebuggerDisplay("\\{ Offset: {Offset}, Points: {Points} \\}")]
    public class LineScanShape : ScanShapeBase, ILineScanShape
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(LineScanShape));

        [DataMember]
        private int lineSteps;

        /// <summary>
        /// Initializes a new instance of the <see cref="LineScanShape"/> class.
        /// </summary>
        protected LineScanShape() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="LineScanShape" /> class.
        /// </summary>
        /// <param name="offset">The start offset.</param>
        /// <param name="step">The step to be taken between points.</param>
        /// <param name="lineSteps">The number of points in the line.</param>
        /// <exception cref="System.ArgumentException">The endpoint needs to be within 0.0 .. 1.0</exception>
        public LineScanShape(Point offset, Vector step, int lineSteps, int overScanStart, int overScanEnd) : base(offset)
        {
            // Zero points is allowed; Vectors then clamps to 0 and the end point equals the
            // offset.
            if (lineSteps < 0)
            {
                throw new ArgumentException("number of points should be 0 or more", "lineSteps");
            }

            this.lineSteps = lineSteps;
            this.Step = step;

            // The end point is checked before over-scan is applied, so only the scanned part of
            // the line must lie in the valid area, not the run-up or run-out points.
            if (!ValidPositionArea.Contains(this.EndPoint))
            {
                throw new ArgumentException("The endpoint needs to be within 0.0 .. 1.0");
            }

            // Over-scan must be assigned before the offset is moved, because TransformToOverScan
            // reads OverScanStart.
            base.OverScanStart = overScanStart;
            base.OverScanEnd = overScanEnd;
            // re-position start offset to make sure overscan starts before 'real' scan shape
            this.Offset = this.TransformToOverScan(this.Offset);
        }

        public LineScanShape(Point offset, Vector step, int lineSteps) : this(offset, step, lineSteps, 0, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LineScanShape"/> class.
        /// </summary>
        /// <param name="x">The x value of the start offset.</param>
        /// <param name="y">The y value of the start offset.</param>
        /// <param name="Δx">d(x) to be taken.</param>
        /// <param name="Δy">d(y) to be taken.</param>
        /// <param name="lineSteps">The number of points in the line.</param>
        /// <exception cref="System.ArgumentException">The endpoint needs to be within 0.0 .. 1.0</exception>
        public LineScanShape(double x, double y, double Δx, double Δy, int lineSteps) : base(x, y)
        {
            if (lineSteps < 0)
            {
                throw new ArgumentException("number of points should be 0 or more", "lineSteps");
            }

            this.lineSteps = lineSteps;
            this.Step = new Vector(Δx, Δy);

            if (!ValidPositionArea.Contains(this.EndPoint))
            {
                throw new ArgumentException("The endpoint needs to be within 0.0 .. 1.0");
            }
        }

        /// <summary>
        /// The number of steps in the chord.
        /// </summary>
        public int LineSteps
        {
            // The visible count includes over-scan. Example: lineSteps 10, OverScanStart 2,
            // OverScanEnd 3 gives 15, while the serialised field keeps 10.
            get { return this.TransformToOverScan(this.lineSteps); }
        }

        /// <summary>
        /// The step to be taken between points.
        /// </summary>
        [DataMember]
        public Vector Step { get; protected set; }

        public Point EndPoint
        {
            get { return this.PositionAt(this.Vectors); }
        }

        /// <summary>
        /// The length of the chord.
        /// </summary>
        public double Length
        {
            get { return (this.Vectors * this.Step).Length; }
        }

        /// <summary>
        /// Count of steps between points.
        /// </summary>
        private int Vectors
        {
            // Number of gaps between points, never negative. 5 points give 4 steps, and 0 or 1
            // point gives 0.
            get { return Math.Max(0, this.LineSteps - 1); }
        }

        public LineScanShape Translate(Vector translation)
        {
            // LineSteps here already includes over-scan, and the offset is already shifted, so the
            // raw step count and the unshifted offset are passed and the new line applies it once.
            return new LineScanShape(this.Offset + this.OverScanStart * this.Step + translation, this.Step, this.lineSteps, this.OverScanStart, this.OverScanEnd);
        }

        protected override IEnumerable<ILineScanShape> CreateLines()
        {
            // The raw step count and the unshifted offset are passed so the new line applies the
            // over-scan only once.
            yield return new LineScanShape(this.Offset + this.OverScanStart * this.Step, this.Step, this.lineSteps, OverScanStart, OverScanEnd);
        }

        public override object Clone()
        {
            // The protected constructor skips validation and the over-scan shift, so the raw
            // lineSteps and the already shifted offset are copied unchanged.
            var lineScanShape = new LineScanShape()
            {
                Step = this.Step,
                lineSteps = this.lineSteps
            };
            lineScanShape.PerformnShallowCopy(this);
            return lineScanShape;
        }

        public override bool Equals(IScanShapeBase other)
        {
            if (other == null)
            {
                return false;
            }
            if (other.GetType() != typeof(LineScanShape))
            {
                return false;
            }
            var other_lineScanShape = (LineScanShape)other;
            if (other_lineScanShape == null)
            {
                return false;
            }
            // LineSteps compares counts that include over-scan, so equal shapes also need equal
            // over-scan totals.
            return base.Equals(other_lineScanShape) && other_lineScanShape.Step == this.Step && other_lineScanShape.LineSteps == this.LineSteps;
        }

        public override int GetHashCode()
        {
            // FNV-1a style combine: 2166136261 is the offset basis and 16777619 is the prime.
            int hash = unchecked((int)2166136261); // offset basis
            hash = unchecked(16777619 * hash ^ base.GetHashCode());
            hash = unchecked(16777619 * hash ^ this.Step.GetHashCode());
            hash = unchecked(16777619 * hash ^ this.LineSteps.GetHashCode());

            return hash;
        }

        public override int OverScanEnd
        {
            get { return base.OverScanEnd; }
            // Changing over-scan after construction changes LineSteps but leaves Offset where it
            // is. Only deserialisation is expected to set it.
            set
            {
                if (log.IsDebugEnabled) log.Debug(
                    @"Unless deserializing, over-scan should not be set after LineScanShape constructor. " +
                    @"Setting over-scan after this object construction will not trigger changes on the Offset property, " +
                    @"see constructor: TransformToOverScan"
                    );
                base.OverScanEnd = value;
            }
        }

        public override int OverScanStart
        {
            get { return base.OverScanStart; }
            set
            {
                if (log.IsDebugEnabled) log.Debug(
                    @"Unless deserializing, over-scan should not be set after LineScanShape constructor. " +
                    @"Setting over-scan after this object construction will not trigger changes on the Offset property, " +
                    @"see constructor: TransformToOverScan"
                    );
                base.OverScanStart = value;
            }
        }

        /// <summary>
        /// Return the point at the index.
        /// </summary>
        /// <param name="idx">The 0-based index.</param>
        /// <returns>The point at x*step from the start.</returns>
        public sealed override Point PositionAt(int idx)
        {
            // Negative indices are not rejected here; they give points before the offset.
            if (idx >= this.LineSteps)
            {
                throw new ArgumentOutOfRangeException("idx", idx, "idx is larger than the number of points in this line");
            }

            return this.Offset + idx * this.Step;
        }

        public override int TotalPoints
        {
            get { return this.LineSteps; }
        }

        private int TransformToOverScan(int steps)
        {
            return steps + (this.OverScanEnd + this.OverScanStart);
        }

        private Point TransformToOverScan(Point offset)
        {
            return new Point(offset.X - this.Step.X * this.OverScanStart, offset.Y - this.Step.Y * this.OverScanStart);
        }
    }
}

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;
    using System.Windows;

    /// <summary>
    /// A point scan shape.
    /// You use this shape when you wish to run the beam on a single pixel or the same pixel for a defined time for every scan.
    /// I this case, the Offset indicates where the point is.
    /// </summary>
    [DataContract(Name = "PointScanShape", Namespace = "http://beamcontrol.example/beamcontrol/scanshapes")]
    [DebuggerDisplay("\\{ Offset: {Offset}, Points: {Points} \\}")]
    public class PointScanShape : ScanShapeBase, IPointScanShape
    {
        protected PointScanShape() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PointScanShape"/> class.
        /// </summary>
        /// <param name="point">The point.</param>
        public PointScanShape(Point point) : base(point) { }

        public PointScanShape Translate(Vector translation)
        {
            return new PointScanShape(this.Offset + translation);
        }

        public override int TotalPoints
        {
            get { return 1; }
        }

        /// <summary>
        /// Only index 0 is valid, because the shape has exactly one point.
        /// </summary>
        public override Point PositionAt(int idx)
        {
            if (idx != 0)
            {
                throw new ArgumentOutOfRangeException("idx", idx, "idx can only be 0");
            }

            return this.Offset;
        }

        protected override IEnumerable<ILineScanShape> CreateLines()
        {
            // A single-point line with a zero step. Over-scan therefore repeats the same position.
            yield return new LineScanShape(this.Offset, new Vector(0, 0), 1, OverScanStart, OverScanEnd);
        }

        public override bool Equals(IScanShapeBase other)
        {
            if(other == null)
            {
                return false;
            }
            if(other.GetType() != typeof(PointScanShape))
            {
                return false;
            }
            var other_pointScanShape = (PointScanShape)other;
            if(other_pointScanShape == null)
            {
                return false;
            }
            // Only the base state is compared, since a point has no other data.
            return base.Equals(other_pointScanShape);
        }

        public override int GetHashCode()
        {
            int hash = unchecked((int)2166136261); // offset basis
            hash = unchecked(16777619 * hash ^ base.GetHashCode());
            return hash;
        }
        public override object Clone()
        {
            var pointScanShape = new PointScanShape();
            pointScanShape.PerformnShallowCopy(this);
            return pointScanShape;
        }

        public override string ToString()
        {
            return "Point: " + Offset;
        }
    }
}

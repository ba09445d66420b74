/*
 * Holds stored line scans as one scan shape and maps flat point indices onto lines. CreateLines
 * rebuilds each stored line with this list's over-scan and, for Alternating direction, reverses
 * every second one. PositionAt and Translate work on the base Lines sequence, not on scanLines.
 * TotalPoints returns a stored count rather than summing the lines.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Windows;

    /// <summary>
    /// A collection of <see cref="ILineScanShape"/>'s
    /// </summary>
    [DataContract(Name = "LineScanShapeList", Namespace = "http://beamcontrol.example/beamcontrol/scanshapes")]
    [DebuggerDisplay("\\{ Offset: {Offset}, Points: {Points} \\}")]
    public partial class LineScanShapeList : ScanShapeBase, ILineScanShapeList
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LineScanShapeList"/> class.
        /// </summary>
        protected LineScanShapeList() : base() { }

        /// <summary>
        /// Same keeps every generated line forward; Alternating reverses every second one in
        /// CreateLines.
        /// </summary>
        [DataMember]
        public Direction ScanDirection { get; protected set; }

        public ILineScanShapeList Translate(Vector translation)
        {
            // Each line is shifted through its own Translate, and the results go to the
            // constructor that takes a line sequence.
            return new LineScanShapeList(this.Lines.Select(l => l.Translate(translation)));
        }

        public IReadOnlyCollection<ILineScanShape> ScanLines
        {
            get { return scanLines; }
        }

        /// <summary>
        /// Return the point at the index.
        /// </summary>
        /// <param name="idx">The 0-based index.</param>
        /// <returns>The point at x*step from the start.</returns>
        public sealed override Point PositionAt(int idx)
        {
            if (idx >= this.TotalPoints)
            {
                throw new ArgumentOutOfRangeException("idx", idx, "idx is larger than the number of points in this collection");
            }

            // The lambda lowers the captured idx by each skipped line's point count, so First gets
            // the line and the remaining local index; for lines of 3 and 4 points, idx 5 skips the
            // first line (5 becomes 2) and returns point 2 of the second.
            return this.Lines
                .SkipWhile(l =>
                {
                    if (l.TotalPoints > idx)
                    {
                        return false;
                    }

                    idx -= l.TotalPoints;
                    return true;
                })
                .First()
                .PositionAt(idx);
        }

        [DataMember]
        private int totalPoints;

        public override int TotalPoints
        {
            get { return this.totalPoints; }
        }

        [DataMember]
        private IReadOnlyCollection<ILineScanShape> scanLines;


        protected override IEnumerable<ILineScanShape> CreateLines()
        {
            bool moveForward = true;
            // The foreach casts each stored line to LineScanShape, so any other ILineScanShape
            // implementation throws InvalidCastException here.
            foreach (LineScanShape line in this.ScanLines)
            {
                // line.LineSteps already counts that line's own over-scan, and the new line adds
                // this list's OverScanStart + OverScanEnd on top and moves its start back
                // OverScanStart steps: a stored 10-step line with over-scan 2 and 3 yields 15
                // steps.
                if (moveForward)
                {
                    // Over-scan start and end are passed in the order of the line constructor
                    // parameters.
                    yield return new LineScanShape(line.Offset, line.Step, line.LineSteps, OverScanStart, OverScanEnd);
                }
                else
                {
                    // EndPoint is the stored line's last point, so the negated step covers the
                    // same points backwards.
                    yield return new LineScanShape(line.EndPoint, -line.Step, line.LineSteps, OverScanStart, OverScanEnd);
                }

                if (this.ScanDirection == Direction.Alternating)
                {
                    moveForward = !moveForward;
                }
            }
        }

        public override bool Equals(IScanShapeBase other)
        {
            if (other == null)
            {
                return false;
            }
            if (other.GetType() != typeof(LineScanShapeList))
            {
                return false;
            }
            var other_lineScanShapeList = (LineScanShapeList)other;
            if (other_lineScanShapeList == null)
            {
                return false;
            }
            return base.Equals(other_lineScanShapeList) && other_lineScanShapeList.TotalPoints == this.TotalPoints &&
                other_lineScanShapeList.ScanDirection == ScanDirection && other_lineScanShapeList.ScanLines.SequenceEqual(this.ScanLines);
        }

        public override int GetHashCode()
        {
            int hash = unchecked((int)2166136261); // offset basis
            // FNV-1 prime and offset basis mix only base state, TotalPoints and ScanDirection;
            // leaving out the lines still gives equal lists equal hashes.
            hash = unchecked(16777619 * hash ^ base.GetHashCode());
            hash = unchecked(16777619 * hash ^ this.TotalPoints.GetHashCode());
            hash = unchecked(16777619 * hash ^ this.ScanDirection.GetHashCode());
            return hash;
        }

        public override object Clone()
        {
            // The clone gets the same scanLines collection reference, not a copy of its lines.
            var lineScanShapeList = new LineScanShapeList()
            {
                scanLines = this.scanLines,
                totalPoints = this.totalPoints,
                ScanDirection = this.ScanDirection
            };
            lineScanShapeList.PerformnShallowCopy(this);
            return lineScanShapeList;
        }
    }
}

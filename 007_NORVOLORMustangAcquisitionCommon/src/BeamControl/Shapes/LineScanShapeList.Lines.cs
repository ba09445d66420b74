namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The list built from its lines.
    /// </summary>
    public partial class LineScanShapeList
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LineScanShapeList"/> class: the lines are
        /// scanned as given, in the same direction, and the list starts at the first line.
        /// </summary>
        /// <param name="lines">The lines (at least one).</param>
        public LineScanShapeList(IEnumerable<ILineScanShape> lines)
        {
            if (lines == null)
            {
                throw new ArgumentNullException("lines");
            }

            this.scanLines = lines.ToList().AsReadOnly();
            if (this.scanLines.Count == 0)
            {
                throw new ArgumentException("A line scan shape list needs at least one line", "lines");
            }

            this.Offset = this.scanLines.First().Offset;
            this.totalPoints = this.scanLines.Sum(l => l.TotalPoints);
            this.ScanDirection = Direction.Same;
        }
    }
}

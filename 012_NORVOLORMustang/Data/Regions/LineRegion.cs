using System.Windows;

namespace NORVOLOR.Mustang.Data.Regions
{
    /// <summary>
    /// The line from Start to End.
    /// </summary>
    public class LineRegion : RegionBase
    {
        public LineRegion(Point start, Point end)
        {
            Start = start;
            End = end;
        }

        public Point Start { get; set; }

        public Point End { get; set; }

        /// <summary>
        /// Rect spans both points in any order; a horizontal line gives zero height.
        /// </summary>
        public override Rect BoundingBox => new Rect(Start, End);
    }
}

using System.Windows;
using NORVOLOR.Mustang.Data.Linescan;

namespace NORVOLOR.Mustang.Data.Regions
{
    /// <summary>
    /// A run of consecutive measured points of a linescan: Length points from StartIndex on.
    /// </summary>
    public class LineSegmentRegion : RegionBase
    {
        /// <summary>Initializes the segment.</summary>
        public LineSegmentRegion(ILinescanPositionInfo positionInfo, int startIndex, int length)
        {
            PositionInfo = positionInfo;
            StartIndex = startIndex;
            Length = length;
        }

        /// <summary>Gets the line.</summary>
        public ILinescanPositionInfo PositionInfo { get; }

        /// <summary>Gets the first point of the segment.</summary>
        public int StartIndex { get; }

        /// <summary>Gets the number of points.</summary>
        public int Length { get; }

        /// <summary>Gets the rectangle spanned by the segment's first and last points.</summary>
        public override Rect BoundingBox =>
            new Rect(PositionInfo.GetIdealisedPointLocation(StartIndex), PositionInfo.GetIdealisedPointLocation(StartIndex + Length - 1));
    }
}

using System.Windows;
using NORVOLOR.Mustang.Data.Linescan;

namespace NORVOLOR.Mustang.Data
{
    /// <summary>
    /// Where a line scan lies on the image: NumberOfPoints points evenly spaced from Start to End.
    /// </summary>
    public class LinescanPositionInfo : ILinescanPositionInfo
    {
        public LinescanPositionInfo(Point start, Point end, int numberOfPoints)
        {
            Start = start;
            End = end;
            NumberOfPoints = numberOfPoints;
        }

        public Point Start { get; }

        public Point End { get; }

        public int NumberOfPoints { get; }

        /// <summary>The position of point <paramref name="index"/>: Start for 0, End for the last.</summary>
        public Point GetIdealisedPointLocation(int index)
        {
            if (NumberOfPoints < 2)
            {
                return Start;
            }

            return Start + (End - Start) * ((double)index / (NumberOfPoints - 1));
        }
    }
}

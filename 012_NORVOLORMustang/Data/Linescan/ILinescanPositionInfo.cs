using System.Windows;

namespace NORVOLOR.Mustang.Data.Linescan
{
    /// <summary>
    /// Where a linescan lies on the image: its end points and its measured points between them,
    /// in the image's relative coordinates (0 to 1 across the field).
    /// </summary>
    public interface ILinescanPositionInfo
    {
        /// <summary>Gets the start of the line.</summary>
        Point Start { get; }

        /// <summary>Gets the end of the line.</summary>
        Point End { get; }

        /// <summary>Gets the number of points measured along the line.</summary>
        int NumberOfPoints { get; }

        /// <summary>The position of a measured point, evenly spaced from Start to End.</summary>
        Point GetIdealisedPointLocation(int index);
    }
}

using System.Windows.Media;

namespace NORVOLOR.Mustang.EBSD.Common
{
    /// <summary>
    /// How a kind of boundary is drawn on a map.
    /// </summary>
    public interface IBoundaryPen
    {
        /// <summary>Gets the boundary's colour.</summary>
        Color Color { get; }

        /// <summary>Gets the line width.</summary>
        double Width { get; }
    }

    /// <summary>
    /// How grain boundaries from a misorientation threshold up are drawn.
    /// </summary>
    public interface IGrainBoundaryPen : IBoundaryPen
    {
        /// <summary>Gets the least misorientation, in degrees, of the boundaries drawn with this pen.</summary>
        double Threshold { get; }
    }
}

using System.Collections.Generic;
using System.Windows;
using NORVOLOR.Mustang.Data.Ebsd;
using NORVOLOR.Mustang.Data.Ebsd.PoleFigures;

namespace NORVOLOR.Mustang.EBSD.DataAnalysis.PoleFigure
{
    /// <summary>
    /// One calculated pole figure (or inverse pole figure), in its own drawing coordinates
    /// (0..Size): its outline, grid, labels, contoured or scattered data.
    /// </summary>
    public interface IPoleFigureBase
    {
        /// <summary>Gets the label drawn under the figure (a minus marks an overbar).</summary>
        string Label { get; }

        /// <summary>Gets the size of the figure's drawing coordinates.</summary>
        Size Size { get; }

        /// <summary>Gets the figure's settings; inverse pole figures have <see cref="InversePoleFigureSettings"/>.</summary>
        object Settings { get; }

        /// <summary>Gets the outline of the projected hemisphere (or of the inverse pole figure's triangle).</summary>
        List<Point> Outline2D { get; }

        /// <summary>Gets the latitude and longitude circles of the grid.</summary>
        SphereCircles2D SphereCircles2D { get; }

        /// <summary>Gets the labels of directions at the outline.</summary>
        IEnumerable<Annotation2D> Annotations2D { get; }

        /// <summary>Gets the contour cells with their intensity (multiples of uniform density).</summary>
        IEnumerable<ContourCell> ContouredData { get; }

        /// <summary>Gets the lowest intensity of the figure's set.</summary>
        double GlobalMinimumMUD { get; }

        /// <summary>Gets the highest intensity of the figure's set.</summary>
        double GlobalMaximumMUD { get; }

        /// <summary>The positions in the figure of the poles of an orientation.</summary>
        IEnumerable<Point> GetHighlighted(Euler orientation);

        /// <summary>The number of pixels of the scattered-data image (width times height), 0 when there is none.</summary>
        int ScatteredDataArraySize();

        /// <summary>Fills the scattered-data image, Bgr32 pixels row by row.</summary>
        void GetScatteredData(int[] pixels);
    }

    /// <summary>
    /// One contour cell of a pole figure: a polygon and its intensity.
    /// </summary>
    public class ContourCell
    {
        /// <summary>Gets or sets the polygon's corners.</summary>
        public List<Point> CellPoints { get; set; } = new List<Point>();

        /// <summary>Gets or sets the intensity in multiples of uniform density.</summary>
        public double Weight { get; set; }
    }

    /// <summary>
    /// The grid of a pole figure: projected longitude and latitude circles.
    /// </summary>
    public class SphereCircles2D
    {
        /// <summary>Gets the longitude circles.</summary>
        public List<Polyline2D> Longitudes { get; } = new List<Polyline2D>();

        /// <summary>Gets the latitude circles.</summary>
        public List<Polyline2D> Latitudes { get; } = new List<Polyline2D>();
    }

    /// <summary>
    /// A line through points.
    /// </summary>
    public class Polyline2D
    {
        /// <summary>Gets the points.</summary>
        public List<Point> Points { get; } = new List<Point>();
    }
}

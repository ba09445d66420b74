using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace NORVOLOR.Mustang.Data.Ebsd.PoleFigures
{
    /// <summary>
    /// How directions on the unit sphere are projected onto the plane of a plot, seen from +Z
    /// (upper) or from -Z (lower).
    /// </summary>
    public enum ProjectionType
    {
        /// <summary>Stereographic (angle-true) projection of the upper hemisphere.</summary>
        StereographicUpper,

        /// <summary>Stereographic projection of the lower hemisphere.</summary>
        StereographicLower,

        /// <summary>Equal-area (Lambert) projection of the upper hemisphere.</summary>
        EqualAreaUpper,

        /// <summary>Equal-area projection of the lower hemisphere.</summary>
        EqualAreaLower
    }

    /// <summary>
    /// The size of the marks of a sphere plot's data points.
    /// </summary>
    public enum SymbolSize
    {
        /// <summary>One pixel.</summary>
        Normal,

        /// <summary>Five by five pixels.</summary>
        Small,

        /// <summary>Three by three pixels.</summary>
        Tiny
    }

    /// <summary>
    /// A labelled crystal direction in a plot.
    /// </summary>
    public class SphereLabel
    {
        /// <summary>Initializes the label.</summary>
        public SphereLabel(Point position, int[] displayIndices, LabelAlignment alignment)
        {
            Position = position;
            DisplayIndices = displayIndices;
            Alignment = alignment;
        }

        /// <summary>Gets the point labelled.</summary>
        public Point Position { get; }

        /// <summary>Gets the direction's three Miller indices.</summary>
        public int[] DisplayIndices { get; }

        /// <summary>Gets the side of the point the text goes.</summary>
        public LabelAlignment Alignment { get; }
    }

    /// <summary>
    /// What a sphere plot viewer needs of a plot: the points, their projection into the display
    /// area, the grid, outline and labels.
    /// </summary>
    public interface ISpherePlotRendering
    {
        /// <summary>Gets the directions plotted.</summary>
        IEnumerable<Vector3D> Data { get; }

        /// <summary>Gets or sets the top-left corner of the display area.</summary>
        Point DisplayOffset { get; set; }

        /// <summary>Gets or sets the size of the display area, which the projection circle fills.</summary>
        Size DisplaySize { get; set; }

        /// <summary>Gets the label of the top of the plot.</summary>
        string TopLabel { get; }

        /// <summary>Gets the label of the right of the plot.</summary>
        string RightLabel { get; }

        /// <summary>The point of the display area where a direction is drawn.</summary>
        Point ProjectVector(Vector3D vector);

        /// <summary>
        /// The point of the display area where a direction is drawn; a direction of the hidden
        /// hemisphere is first turned round (directions are axes) if asked.
        /// </summary>
        Point ProjectVector(Vector3D vector, bool foldIntoHemisphere);

        /// <summary>The direction at a latitude and longitude in degrees (latitude up the plot, longitude 0 at its centre).</summary>
        Vector3D GetLongLatVector(double latitude, double longitude);

        /// <summary>
        /// A latitude (small) circle or a longitude (great) circle of the grid, over the visible
        /// hemisphere; hidden points are turned round if asked.
        /// </summary>
        Point[] GetGreatCirclePolyline(double angle, bool isLatitude, bool foldIntoHemisphere);

        /// <summary>The outline of the projected hemisphere, in the display area or in unit coordinates.</summary>
        Point[] GetOutlinePolyline(bool inDisplayArea);

        /// <summary>The labelled directions, in the display area or in unit coordinates.</summary>
        SphereLabel[] GetDisplayLabels(bool inDisplayArea);
    }

    /// <summary>
    /// Directions on the unit sphere (poles of crystal planes, sample directions) plotted in a
    /// projection, with labelled directions.
    /// </summary>
    public class SpherePlot : ISpherePlotRendering, INotifyPropertyChanged
    {
        private const double StepDegrees = 2.0;
        private IList<Vector3D> data = new List<Vector3D>();
        private ProjectionType displayProjection;

        /// <summary>Raised when the plotted directions have changed.</summary>
        public event EventHandler<EventArgs> DataChanged;

        /// <summary>Raised when the plot has been set up and should be drawn anew.</summary>
        public event EventHandler<EventArgs> Initialized;

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Gets or sets the directions plotted.</summary>
        public IList<Vector3D> Points
        {
            get => data;
            set
            {
                data = value ?? new List<Vector3D>();
                DataChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <inheritdoc />
        public IEnumerable<Vector3D> Data => data;

        /// <summary>Gets the labelled directions and their Miller indices.</summary>
        public IList<KeyValuePair<Vector3D, int[]>> Labels { get; } = new List<KeyValuePair<Vector3D, int[]>>();

        /// <summary>Gets or sets the projection.</summary>
        public ProjectionType DisplayProjection
        {
            get => displayProjection;
            set
            {
                if (displayProjection != value)
                {
                    displayProjection = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayProjection)));
                }
            }
        }

        /// <inheritdoc />
        public Point DisplayOffset { get; set; }

        /// <inheritdoc />
        public Size DisplaySize { get; set; } = new Size(2, 2);

        /// <inheritdoc />
        public string TopLabel { get; set; }

        /// <inheritdoc />
        public string RightLabel { get; set; }

        /// <inheritdoc />
        public Point ProjectVector(Vector3D vector)
        {
            return ProjectVector(vector, true);
        }

        /// <inheritdoc />
        public Point ProjectVector(Vector3D vector, bool foldIntoHemisphere)
        {
            return ToDisplay(ProjectToUnitDisk(vector, foldIntoHemisphere));
        }

        /// <inheritdoc />
        public Vector3D GetLongLatVector(double latitude, double longitude)
        {
            double lat = latitude * Math.PI / 180.0;
            double lon = longitude * Math.PI / 180.0;
            return new Vector3D(Math.Cos(lat) * Math.Sin(lon), Math.Sin(lat), Math.Cos(lat) * Math.Cos(lon));
        }

        /// <inheritdoc />
        public Point[] GetGreatCirclePolyline(double angle, bool isLatitude, bool foldIntoHemisphere)
        {
            var points = new List<Point>();
            for (double t = -90.0; t <= 90.0 + 1e-9; t += StepDegrees)
            {
                var vector = isLatitude ? GetLongLatVector(angle, t) : GetLongLatVector(t, angle);
                if (IsLowerProjection)
                {
                    // The grid is drawn on the hemisphere that is seen.
                    vector.Z = -vector.Z;
                }
                points.Add(ToDisplay(ProjectToUnitDisk(vector, foldIntoHemisphere)));
            }
            return points.ToArray();
        }

        /// <inheritdoc />
        public Point[] GetOutlinePolyline(bool inDisplayArea)
        {
            var points = new List<Point>();
            for (double t = 0.0; t < 360.0; t += StepDegrees)
            {
                var rim = new Point(Math.Cos(t * Math.PI / 180.0), Math.Sin(t * Math.PI / 180.0));
                points.Add(inDisplayArea ? ToDisplay(rim) : rim);
            }
            return points.ToArray();
        }

        /// <inheritdoc />
        public SphereLabel[] GetDisplayLabels(bool inDisplayArea)
        {
            return Labels.Select(label =>
            {
                var unit = ProjectToUnitDisk(label.Key, true);
                return new SphereLabel(inDisplayArea ? ToDisplay(unit) : unit, label.Value, AlignmentOf(unit));
            }).ToArray();
        }

        /// <summary>
        /// The projection of a direction into the unit disk (x right, y up). Seen from the
        /// projection's side, a direction of the hidden hemisphere is turned round if asked, else
        /// it falls outside the disk.
        /// </summary>
        private bool IsLowerProjection => DisplayProjection == ProjectionType.StereographicLower || DisplayProjection == ProjectionType.EqualAreaLower;

        private Point ProjectToUnitDisk(Vector3D vector, bool foldIntoHemisphere)
        {
            vector.Normalize();
            if (IsLowerProjection)
            {
                vector.Z = -vector.Z;
            }
            if (foldIntoHemisphere && vector.Z < 0)
            {
                vector = -vector;
            }

            double factor = DisplayProjection == ProjectionType.EqualAreaUpper || DisplayProjection == ProjectionType.EqualAreaLower
                ? Math.Sqrt(1.0 / (1.0 + vector.Z))
                : 1.0 / (1.0 + vector.Z);
            return new Point(vector.X * factor, vector.Y * factor);
        }

        private Point ToDisplay(Point unit)
        {
            return new Point(DisplayOffset.X + DisplaySize.Width / 2.0 * (1.0 + unit.X),
                             DisplayOffset.Y + DisplaySize.Height / 2.0 * (1.0 - unit.Y));
        }

        private static LabelAlignment AlignmentOf(Point unit)
        {
            if (Math.Abs(unit.X) < 1e-6 && Math.Abs(unit.Y) < 1e-6)
            {
                return LabelAlignment.Centre;
            }
            if (Math.Abs(unit.X) >= Math.Abs(unit.Y))
            {
                return unit.X >= 0 ? LabelAlignment.Right : LabelAlignment.Left;
            }
            return unit.Y >= 0 ? LabelAlignment.Top : LabelAlignment.Bottom;
        }
    }
}

// Stand-in for DynamicDataDisplay (not served by any registry): markers drawn at graph points.
using System.Windows;
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay.PointMarkers
{
    /// <summary>
    /// A typed clone.
    /// </summary>
    public interface ICloneable<T>
    {
        /// <summary>Clones the object.</summary>
        T Clone();
    }

    /// <summary>
    /// Draws a marker at a screen point.
    /// </summary>
    public abstract class PointMarker : DependencyObject
    {
        /// <summary>Draws the marker.</summary>
        public abstract void Render(DrawingContext dc, Point screenPoint);
    }

    /// <summary>
    /// A marker with a fill and an outline pen; by default a circle.
    /// </summary>
    public class ShapePointMarker : PointMarker
    {
        /// <summary>Gets or sets the fill.</summary>
        public Brush Fill { get; set; }

        /// <summary>Gets or sets the outline pen.</summary>
        public Pen Pen { get; set; }

        /// <summary>Gets or sets the diameter.</summary>
        public double Size { get; set; } = 5;

        /// <inheritdoc />
        public override void Render(DrawingContext dc, Point screenPoint)
        {
            dc.DrawEllipse(Fill, Pen, screenPoint, Size / 2, Size / 2);
        }
    }
}

/*
 * Draws a fixed WPF geometry as a point marker, shifted to each screen point it is rendered at.
 * The constructor takes frozen copies of the geometry, fill and pen, so later changes to the
 * caller's objects do not reach the marker. The copy constructor and both Clone methods build new
 * markers through that same constructor.
 */
using Microsoft.Research.DynamicDataDisplay.PointMarkers;
using NORVOLOR.Mustang.Common;
using System;
using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls
{
    public class GeometricPointMarker : ShapePointMarker, ICloneable<GeometricPointMarker>, ICloneable
    {
        public GeometricPointMarker(Geometry geometry, Brush fill, Pen pen)
        {
            // geometry must not be null, since it is cloned without a check; the frozen copy
            // cannot be modified afterwards.
            this.Geometry = (Geometry)geometry.CloneCurrentValue();
            this.Geometry.Freeze();
            // A null fill or pen is skipped, which leaves the inherited Fill or Pen as it was.
            if (fill != null)
            {
                this.Fill = (Brush)fill.CloneCurrentValue();
                this.Fill.Freeze();
            }

            if (pen != null)
            {
                this.Pen = (Pen)pen.CloneCurrentValue();
                this.Pen.Freeze();
            }
        }

        public GeometricPointMarker(GeometricPointMarker source)
            :this(source.Geometry, source.Fill, source.Pen)
        {
            // DrawPenOutline is not a constructor argument, so the copy constructor sets it here
            // after the shared constructor has run.
            this.DrawPenOutline = source.DrawPenOutline;
        }

        public Geometry Geometry { get; private set; }

        public bool DrawPenOutline { get; set; }

        public override void Render(DrawingContext dc, Point screenPoint)
        {
            // Unioning with an empty geometry under a translate transform gives a copy of the
            // shape moved by screenPoint. For example, a shape around (0,0) rendered at (120,45)
            // ends up around (120,45).
            var transformedGeometry = Geometry.Combine(
                Geometry.Empty, 
                this.Geometry, 
                GeometryCombineMode.Union, 
                new TranslateTransform(screenPoint.X, screenPoint.Y));
            transformedGeometry.Freeze();

            var brush = this.Fill;
            // With DrawPenOutline false, only the fill is drawn.
            var pen = DrawPenOutline ? this.Pen : null;

            dc.DrawGeometry(brush, pen, transformedGeometry);
        }

        public GeometricPointMarker Clone()
        {
            return new GeometricPointMarker(this);
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
    }
}

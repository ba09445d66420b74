using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Data.Ebsd.PoleFigures
{
    /// <summary>
    /// Geometry helpers of pole-figure and sphere-plot drawing.
    /// </summary>
    public static class PoleFigureHelperLegacy
    {
        /// <summary>
        /// A path through the points, closed back to the first point if asked, and filled if asked.
        /// </summary>
        public static PathGeometry GeneratePolylinePath(IList<Point> points, bool isClosed = false, bool isFilled = false)
        {
            var geometry = new PathGeometry();
            if (points.Count == 0)
            {
                return geometry;
            }

            var figure = new PathFigure { StartPoint = points[0], IsClosed = isClosed, IsFilled = isFilled };
            var rest = new Point[points.Count - 1];
            for (int i = 1; i < points.Count; i++)
            {
                rest[i - 1] = points[i];
            }
            figure.Segments.Add(new PolyLineSegment(rest, true));
            geometry.Figures.Add(figure);
            return geometry;
        }

        /// <summary>The largest scale at which content of one size fits, aspect kept, in a display of another (0 for empty content).</summary>
        public static double GetScaling(Size displaySize, Size contentSize)
        {
            if (contentSize.Width <= 0 || contentSize.Height <= 0)
            {
                return 0.0;
            }
            return Math.Min(displaySize.Width / contentSize.Width, displaySize.Height / contentSize.Height);
        }

        /// <summary>
        /// The shift from a labelled point to the top-left corner of its text, so the text sits on
        /// the given side of the point, 2 pixels away, centred along that side.
        /// </summary>
        public static void LabelShift(FormattedText text, LabelAlignment alignment, ref double dx, ref double dy)
        {
            const double gap = 2.0;
            switch (alignment)
            {
                case LabelAlignment.Left:
                    dx = -text.Width - gap;
                    dy = -text.Height / 2;
                    break;
                case LabelAlignment.Right:
                    dx = gap;
                    dy = -text.Height / 2;
                    break;
                case LabelAlignment.Top:
                    dx = -text.Width / 2;
                    dy = -text.Height - gap;
                    break;
                case LabelAlignment.Bottom:
                    dx = -text.Width / 2;
                    dy = gap;
                    break;
                default:
                    dx = -text.Width / 2;
                    dy = -text.Height / 2;
                    break;
            }
        }
    }

    /// <summary>
    /// Where a label sits relative to the point it names.
    /// </summary>
    public enum LabelAlignment
    {
        /// <summary>Centred on the point.</summary>
        Centre,

        /// <summary>Left of the point.</summary>
        Left,

        /// <summary>Right of the point.</summary>
        Right,

        /// <summary>Above the point.</summary>
        Top,

        /// <summary>Below the point.</summary>
        Bottom
    }
}

/*
 * Specialises AdjustableRange for a band across the plot between two data x-values, Value1 and
 * Value2. Drags are measured on the x axis, and the band, its top highlight strip and its two
 * grips are recomputed in screen space from the viewport.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Research.DynamicDataDisplay;

namespace NORVOLOR.Mustang.Controls
{
    public class AdjustableVerticalRange : AdjustableRange
    {
        #region Constructors

        public AdjustableVerticalRange()
        {
            DefaultCursor = Cursors.ScrollAll;
            ResizeCursor = Cursors.SizeWE;
        }

        #endregion

        /// <summary>
        /// Only the x of a point drives movement, so vertical mouse travel is ignored.
        /// </summary>
        protected override double GetMovementValueFromPoint(Point point)
        {
            return point.X;
        }

        protected override void UpdatePathBounds()
        {
            if (Plotter2D == null) return;
            var transform = Plotter2D.Viewport.Transform;
            var visible = Plotter2D.Viewport.Visible;

            Point minimum = new Point(Value1, visible.YMin).DataToScreen(transform);
            Point maximum = new Point(Value2, visible.YMin + visible.Height).DataToScreen(transform);

            MainGeometry.Rect = new Rect(minimum, maximum);

            Point highlightMinimum = new Point(Value1, visible.YMin).DataToScreen(transform);
            Point highlightMaximum = new Point(Value2, visible.YMin + visible.Height).DataToScreen(transform);

            // A strip 10 pixels tall that starts at the screen y of the visible top and extends 10
            // pixels below it.
            HighlightGeometry.Rect = new Rect(new Point(highlightMinimum.X, highlightMaximum.Y), new Point(highlightMaximum.X, highlightMaximum.Y + 10));

            var leftGripRectangle = new Rect(minimum, new Point(minimum.X + 4, highlightMaximum.Y));
            var rightGripRectanlge = new Rect(new Point(maximum.X - 4, minimum.Y), new Point(maximum.X, highlightMaximum.Y));

            // Rect normalises its corners, so the band is the same whichever value is larger; the
            // grips are swapped so that LowerGripGeometry sits at the smaller of Value1 and
            // Value2.
            if (Value1 <= Value2)
            {
                LowerGripGeometry.Rect = leftGripRectangle;
                UpperGripGeometry.Rect = rightGripRectanlge;
            }
            else
            {
                LowerGripGeometry.Rect = rightGripRectanlge;
                UpperGripGeometry.Rect = leftGripRectangle;
            }
        }
    }
}

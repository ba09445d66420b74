/*
 * A horizontal band between data heights Value1 and Value2 that spans the visible width, with a
 * north–south resize cursor. It overrides the bounds calculation to place the main band, an
 * optional 10-pixel highlight strip at the right edge, and a 4-pixel grip at each end. Movement is
 * read from a point's Y, so dragging acts vertically.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace NORVOLOR.Mustang.Controls
{
    public class AdjustableHorizontalRange : AdjustableRange
    {
        public AdjustableHorizontalRange()
            : base()
        {
            ResizeCursor = System.Windows.Input.Cursors.SizeNS;
        }

        protected override void UpdatePathBounds()
        {
            if (Plotter2D == null)
            {
                return;
            }

            CoordinateTransform t = Plotter2D.Viewport.Transform;

            DataRect visible = Plotter2D.Viewport.Visible;
            Point screenFirst = new Point(visible.XMin, Value1).DataToScreen(t);
            Point screenSecond = new Point(visible.XMin + visible.Width, Value2).DataToScreen(t);
            // Rect normalises its two corners, so the band is correct whichever of Value1 and
            // Value2 is larger.
            MainGeometry.Rect = new Rect(screenFirst, screenSecond);

            Point screenFirstYMin = new Point(visible.XMin, Value1).DataToScreen(t);
            Point screenSecondWithMaxYMinPlusHeightMinusResizerBorder =
                new Point(visible.XMin + visible.Width, Value2).DataToScreen(t);

            if (CanSelect)
            {
                // When selection is allowed, a strip 10 pixels wide at the right edge spans the
                // band's full height.
                HighlightGeometry.Rect = new Rect(
                    new Point(screenSecondWithMaxYMinPlusHeightMinusResizerBorder.X - 10, screenFirstYMin.Y),
                    new Point(
                        screenSecondWithMaxYMinPlusHeightMinusResizerBorder.X,
                        screenSecondWithMaxYMinPlusHeightMinusResizerBorder.Y));
            }


            // One grip is 4 pixels tall at Value1's screen Y, the other at Value2's. Rect
            // normalises the second grip's corners, which run upward from the line.
            Rect lowerGripRect = new Rect(screenFirst, new Point(screenSecond.X, screenFirst.Y + 4));
            Rect upperGripRect = new Rect(
                new Point(screenFirst.X, screenSecond.Y - 4),
                new Point(screenSecond.X, screenSecond.Y));

            // Swaps the grips when Value1 is above Value2, so LowerGripGeometry always sits at the
            // smaller data value.
            if (Value1 <= Value2)
            {
                LowerGripGeometry.Rect = lowerGripRect;
                UpperGripGeometry.Rect = upperGripRect;
            }
            else
            {
                LowerGripGeometry.Rect = upperGripRect;
                UpperGripGeometry.Rect = lowerGripRect;
            }
        }

        protected override double GetMovementValueFromPoint(Point point)
        {
            return point.Y;
        }
    }
}

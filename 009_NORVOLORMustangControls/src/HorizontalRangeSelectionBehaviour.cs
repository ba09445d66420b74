/*
 * Supplies the horizontal-band parts of a range selection. The range is an
 * AdjustableHorizontalRange, the highlight is a HorizontalRange, and highlight extents are read
 * from a screen point's Y coordinate, so selections span data heights.
 */
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace NORVOLOR.Mustang.Controls
{
    public class HorizontalRangeSelectionBehaviour : RangeSelectionBehaviour
    {
        protected override AdjustableRange CreateRange(
            double value1,
            double value2,
            Brush fill,
            object dataContext,
            double minimum,
            double maximum)
        {
            var graphRange = new AdjustableHorizontalRange
            {
                Value1 = value1,
                Value2 = value2,
                Fill = fill,
                DataContext = dataContext,
                MinimumValue = minimum,
                MaximumValue = maximum
            };

            return graphRange;
        }

        protected override RangeHighlight CreateRangeHighlight(Point startingPoint, SolidColorBrush fill)
        {
            // The highlight starts at the press point's Y; only Value1 is set here.
            return new HorizontalRange { Value1 = startingPoint.Y, Fill = fill };
        }

        protected override double GetRangeHighlightExtent(Point newScreenPoint)
        {
            // Only the vertical coordinate matters for a horizontal band.
            return newScreenPoint.Y;
        }
    }
}

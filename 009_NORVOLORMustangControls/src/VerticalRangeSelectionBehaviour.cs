/*
 * Provides the vertical-band pieces used by RangeSelectionBehaviour. It creates adjustable ranges
 * from two values, a colored band, a data context and min/max limits, plus a highlight that
 * follows the pointer's horizontal position. Only the X coordinate of pointer positions is ever
 * used.
 */
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace NORVOLOR.Mustang.Controls
{
    public class VerticalRangeSelectionBehaviour : RangeSelectionBehaviour
    {
        protected override AdjustableRange CreateRange(double value1, double value2, Brush fill, object dataContext, double minimum, double maximum)
        {
          var range = new AdjustableVerticalRange();
          range.Value1 = value1;
          range.Value2 = value2;
          range.Fill = fill;
          range.DataContext = dataContext;
          range.MinimumValue = minimum;
          range.MaximumValue = maximum;
          return range;
        }

        protected override RangeHighlight CreateRangeHighlight(Point startingPoint, SolidColorBrush fill)
        {
          // The highlight begins at the pointer's X. Its other edge comes from
          // GetRangeHighlightExtent as the pointer moves.
          RangeHighlight highlight = new VerticalRange();
          highlight.Value1 = startingPoint.X;
          highlight.Fill = fill;
          return highlight;
        }

        protected override double GetRangeHighlightExtent(Point newScreenPoint)
        {
          // Y is ignored because a vertical band spans the full height and only its horizontal
          // edges change.
          return newScreenPoint.X;
        }
    }
}

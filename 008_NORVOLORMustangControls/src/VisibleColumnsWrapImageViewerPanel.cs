/*
 * Places visible children in rows of at most MaxColumns, left to right and top to bottom, each at
 * its desired size. Measure offers every child an equal share of the available width and reports
 * the widest row and the sum of the row heights. Arrange repeats the same row breaks using the
 * desired sizes from measure.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace NORVOLOR.Mustang.Controls
{
    public class VisibleColumnsWrapImageViewerPanel : Panel
    {
        public int MaxColumns
        {
            get { return (int)GetValue(MaxColumnsProperty); }
            set { SetValue(MaxColumnsProperty, value); }
        }

        /// <summary>
        /// Changing the column limit re-measures the panel.
        /// </summary>
        public static readonly DependencyProperty MaxColumnsProperty =
            DependencyProperty.Register("MaxColumns", typeof(int), typeof(VisibleColumnsWrapImageViewerPanel),
                                    new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.AffectsMeasure));


        protected override Size MeasureOverride(Size availableSize)
        {
            // Only Visible children count; Hidden children are skipped as well as Collapsed ones.
            var visibleChildren = Children.OfType<UIElement>().Where(x => x.Visibility == Visibility.Visible);
            var visibleChildrenCount = Math.Max(visibleChildren.Count(), 1);
            // The column count is the smaller of MaxColumns and the child count, with the count
            // taken as at least 1. With a width of 300, MaxColumns 3 and two children, each child
            // is offered 150.
            var numberOfColumns = Math.Min(visibleChildrenCount, MaxColumns);
            var measuredSize = new Size();
            Size measureSize;

            // An unbounded width offers children unbounded space in both directions.
            if (double.IsInfinity(availableSize.Width))
            {
                measureSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            }
            else
            {
                var cellWidth = availableSize.Width / numberOfColumns;
                measureSize = new Size(cellWidth, availableSize.Height);
            }

            var lineHeight = 0.0;
            var lineWidth = 0.0;
            var indexInLine = 0;
            foreach (var child in visibleChildren)
            {
                // indexInLine counts the children in the current row. Reaching MaxColumns closes
                // the row, adds its height and keeps the widest row width, and the current child
                // becomes the first child of the next row. With MaxColumns 3 and four children of
                // 50 by 20, the result is 150 by 40.
                if(indexInLine == MaxColumns)
                {
                    measuredSize.Height += lineHeight;
                    lineHeight = 0;
                    measuredSize.Width = Math.Max(measuredSize.Width, lineWidth);
                    lineWidth = 0;

                    indexInLine = 1;
                }
                else
                {
                    indexInLine++;
                }

                child.Measure(measureSize);

                lineHeight = Math.Max(lineHeight, child.DesiredSize.Height);
                lineWidth += child.DesiredSize.Width;
            }

            // Closes the last row, which the loop leaves open.
            measuredSize.Height += lineHeight;
            measuredSize.Width = Math.Max(measuredSize.Width, lineWidth);
            return measuredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (Children == null || Children.Count == 0)
            {
                return finalSize;
            }

            var visibleChildren = Children.OfType<UIElement>().Where(x => x.Visibility == Visibility.Visible);

            var lineWidth = 0.0;
            var lineHeight = 0.0;
            var measureHeight = 0.0;
            var indexInLine = 0;

            foreach (var item in visibleChildren)
            {
                // Uses the same row breaks as measure, so the rows here match the measured ones as
                // long as the children and MaxColumns are unchanged.
                if(indexInLine == MaxColumns)
                {
                    lineHeight += measureHeight;
                    measureHeight = 0.0;
                    lineWidth = 0.0;

                    indexInLine = 1;
                }
                else
                {
                    indexInLine++;
                }

                // x advances by each desired width and y by the tallest child of each earlier row;
                // finalSize is not used to stretch or position the children.
                item.Arrange(new Rect(lineWidth, lineHeight, item.DesiredSize.Width, item.DesiredSize.Height));

                lineWidth += item.DesiredSize.Width;
                measureHeight = Math.Max(measureHeight, item.DesiredSize.Height);
            }

            return finalSize;
        }
    }
}

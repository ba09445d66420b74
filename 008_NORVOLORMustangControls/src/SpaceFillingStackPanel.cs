/*
 * Lays out the visible children in one row or column and spreads the leftover space evenly around
 * them. Measure sums the children's desired sizes along the stacking axis and takes the largest
 * cross-axis size plus indentation, then reports the full constraint on any finite side. Arrange
 * totals the visible children again, divides the spare space by count + 1, and places one gap
 * before the first child, one between each pair and one after the last. Each child's cross-axis
 * offset is its attached Indentation multiplied by the panel's IndentSize.
 */
namespace NORVOLOR.Mustang.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// SpaceFillingStackPanel handle the case when we have items that
    /// are not fitting exactly in the space we want to fill, so it
    /// gets the spare blank space (<see cref="UserControl.RenderSize"/> - <see cref="UIElement.DesiredSize"/>)
    /// divides it equally in the element count + 1, and then it provides to be space ON and
    /// BETWEEN the elements. The how is that, 0 element -- UIElement -- 1 element -- UIElement -- 2 element). Where the UIElement is the sizeDiff/(n+1).
    /// This allows us to have uniformly distributed elements.
    /// This attribute is very useful when the elements have invisible parts that makes the results looks odd,
    /// ex.: Reading from right to left the glyph 'V' and 'W' have some blank space at the beginning.
    /// </summary>
    public class SpaceFillingStackPanel : StackPanel
    {
        /// <summary>
        /// Attached to each child and counted in IndentSize units. For example, Indentation 2 with
        /// IndentSize 8 offsets the child by 16 on the cross axis, and the default of 0 gives no
        /// offset.
        /// </summary>
        public static readonly DependencyProperty IndentationProperty =
            DependencyProperty.RegisterAttached("Indentation", typeof(double), typeof(SpaceFillingStackPanel), new PropertyMetadata(0.0));

        /// <summary>
        /// Changing the unit size re-runs both measure and arrange, since both passes read it.
        /// </summary>
        public static readonly DependencyProperty IndentSizeProperty =
            DependencyProperty.Register(nameof(IndentSize), typeof(double), typeof(SpaceFillingStackPanel),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Collapsed children are skipped, and each visible child is measured against the panel's
        /// whole constraint rather than the space left after earlier children.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            Size measureSize = new Size();

            if (LogicalOrientation == Orientation.Horizontal)
            {
                foreach (UIElement child in InternalChildren)
                {
                    if (child.Visibility != Visibility.Collapsed)
                    {
                        child.Measure(constraint);
                        var measured = child.DesiredSize;
                        measureSize.Width += measured.Width;
                        measureSize.Height = Math.Max(measureSize.Height, (measured.Height + CalculateIndentation(child)));
                    }
                }
            }
            else
            {
                foreach (UIElement child in this.InternalChildren)
                {
                    if (child.Visibility != Visibility.Collapsed)
                    {
                        child.Measure(constraint);
                        var measured = child.DesiredSize;
                        measureSize.Height += measured.Height;
                        measureSize.Width = Math.Max(measureSize.Width, (measured.Width + CalculateIndentation(child)));
                    }
                }
            }

            // A finite side replaces the summed content size, so the panel asks for all of the
            // space it is offered; the summed size is returned only on an unbounded axis.
            if (!double.IsPositiveInfinity(constraint.Width))
            {
                measureSize.Width = constraint.Width;
            }
            if (!double.IsPositiveInfinity(constraint.Height))
            {
                measureSize.Height = constraint.Height;
            }
            return measureSize;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            Size solutionSize = new Size();
            // Counts the visible children, which sets how many gaps the spare space is split into.
            int count = 0;

            if (LogicalOrientation == Orientation.Horizontal)
            {
                double tempTotal = 0.0;
                foreach (UIElement child in InternalChildren)
                {
                    if (child.Visibility != Visibility.Collapsed)
                    {
                        var childSize = child.DesiredSize;
                        var position = new Point(tempTotal, CalculateIndentation(child));
                        tempTotal += childSize.Width;
                        solutionSize.Width += childSize.Width;
                        // The cross-axis extent includes the indentation offset, so an indented
                        // child enlarges the content size.
                        solutionSize.Height = Math.Max(position.Y + childSize.Height, solutionSize.Height);
                        count++;
                    }
                }
            }
            else
            {
                double tempTotal = 0.0;
                foreach (UIElement child in InternalChildren)
                {
                    if (child.Visibility != Visibility.Collapsed)
                    {
                        var childSize = child.DesiredSize;
                        var position = new Point(CalculateIndentation(child), tempTotal);
                        tempTotal += childSize.Height;
                        solutionSize.Height += childSize.Height;
                        solutionSize.Width = Math.Max(position.X + childSize.Width, solutionSize.Width);
                        count++;
                    }
                }
            }

            // Example, horizontal: width 300 and three children totalling 180 give blank 120 and
            // spacer 120 / 4 = 30. With 60-wide children they start at 30, 120 and 210, and 30 is
            // left after the last. Overflowing content clamps blank to 0, so the children pack
            // from 0 with no gaps. With no visible children the divisor is 1.
            double blankW = Math.Max(0.0, arrangeSize.Width - solutionSize.Width);
            double widthSpacer = blankW / (count + 1);
            double blankH = Math.Max(0.0, arrangeSize.Height - solutionSize.Height);
            // Both spacers are always computed, but only the one on the stacking axis is used
            // below.
            double heightSpacer = blankH / (count + 1);

            if (LogicalOrientation == Orientation.Horizontal)
            {
                double tempTotal = widthSpacer;
                foreach (UIElement child in InternalChildren)
                {
                    if (child.Visibility == Visibility.Collapsed)
                    {
                        continue;
                    }

                    var childSize = child.DesiredSize;
                    var position = new Point(tempTotal, CalculateIndentation(child));
                    tempTotal += childSize.Width + widthSpacer;
                    // The child gets exactly its desired size and is not stretched to the panel's
                    // cross-axis extent.
                    child.Arrange(new Rect(position, childSize));
                }
            }
            else
            {
                double tempTotal = heightSpacer;
                foreach (UIElement child in InternalChildren)
                {
                    if (child.Visibility != Visibility.Collapsed)
                    {
                        var childSize = child.DesiredSize;
                        var position = new Point(CalculateIndentation(child), tempTotal);
                        tempTotal += childSize.Height + heightSpacer;
                        child.Arrange(new Rect(position, childSize));
                    }
                }
            }

            // Reports the full offered size whatever the children occupy.
            return arrangeSize;
        }

        /// <summary>
        /// The result is the child's attached count multiplied by the panel-wide unit. Both values
        /// are doubles, so the conversion leaves the product unchanged.
        /// </summary>
        private double CalculateIndentation(UIElement uiElement)
        {
            var ind = GetIndentation(uiElement);
            return Convert.ToDouble(ind * IndentSize);
        }

        public static double GetIndentation(DependencyObject obj)
        {
            return (double)obj.GetValue(IndentationProperty);
        }

        public static void SetIndentation(DependencyObject obj, double value)
        {
            obj.SetValue(IndentationProperty, value);
        }

        public double IndentSize
        {
            get { return (double)GetValue(IndentSizeProperty); }
            set { SetValue(IndentSizeProperty, value); }
        }
    }
}

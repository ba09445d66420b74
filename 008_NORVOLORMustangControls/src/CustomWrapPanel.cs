/*
 * Lays out visible children in lines along Orientation and stacks the lines across it, starting a
 * new line once the next child's length would go past the panel's limit in that direction.
 * Children are sorted by the WrapIndex attached value before wrapping. Measure and arrange both
 * call WrappingElementsLayout, which measures the children and groups them into
 * WrappedElementsLine lists that carry each line's length and thickness. Measure uses only the
 * total size from that result, while arrange walks the lines and places each child by its
 * alignment. Arrange repeats the grouping with the final size, so the lines it places can differ
 * from the lines that were measured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace NORVOLOR.Mustang.Controls
{
    public class CustomWrapPanel : Panel
    {
        /// <summary>
        /// Attached sort key: children are wrapped in ascending order of this value, and because
        /// OrderBy is stable, children with equal keys keep their collection order. Changing it
        /// re-measures the parent panel.
        /// </summary>
        public static readonly DependencyProperty WrapIndexProperty =
            DependencyProperty.RegisterAttached("WrapIndex", typeof(int), typeof(CustomWrapPanel),
                                                new FrameworkPropertyMetadata(0,
                                                                              FrameworkPropertyMetadataOptions
                                                                                  .AffectsParentMeasure));

        /// <summary>
        /// Changing the orientation re-measures the panel. Horizontal fills each line left to right
        /// and stacks the lines downwards; Vertical fills each line top to bottom and stacks the
        /// lines rightwards.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(CustomWrapPanel),
                                        new FrameworkPropertyMetadata(Orientation.Horizontal,
                                                                      FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static int GetWrapIndex(DependencyObject obj)
        {
            return (int)obj.GetValue(WrapIndexProperty);
        }

        public static void SetWrapIndex(DependencyObject obj, int value)
        {
            obj.SetValue(WrapIndexProperty, value);
        }

        /// <summary>
        /// Gets or sets a value that determines the orientation for placing items in the first wrapping line.
        /// The orientation of the wrapping lines is orthogonal to the first line. 
        /// </summary>
        public Orientation Orientation
        {
            get => (Orientation)this.GetValue(OrientationProperty);
            set => this.SetValue(OrientationProperty, value);
        }

        /// <summary>
        /// Determine the size desired by the panel in its layout. 
        /// In the process to determin that size it measures the size of it's children.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // When both offered sides are finite numbers, the panel asks for exactly the offered
            // size; the wrap layout runs only when a side has to be filled in.
            var measuredSize = availableSize;

            if (InvalidMeasuredSize(measuredSize))
            {
                var orientation = this.Orientation;
                var limitingSpacePar = LimitingSpaceForOrientation(orientation, availableSize);

                var wrappedElementsInfo = WrappingElementsLayout(this.InternalChildren, availableSize, limitingSpacePar, orientation);

                // Only a positively infinite side takes the measured value and a finite side stays
                // as offered, so with width 200 and unbounded height the panel reports width 200
                // and the stacked height of its lines.
                if (double.IsPositiveInfinity(measuredSize.Width))
                {
                    measuredSize.Width = wrappedElementsInfo.MeasuredSize.Width;
                }

                if (double.IsPositiveInfinity(measuredSize.Height))
                {
                    measuredSize.Height = wrappedElementsInfo.MeasuredSize.Height;
                }
            }

            return measuredSize;
        }

        /// <summary>
        /// Position child elements.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var orientation = this.Orientation;
            var isHorizontal = orientation == Orientation.Horizontal;
            // The limit for each line is the final extent along the orientation, so wrapping in
            // arrange follows the arranged size rather than the measured one.
            var limitingSpacePar = isHorizontal ? finalSize.Width : finalSize.Height;

            var wrappedElementsInfo = WrappingElementsLayout(this.InternalChildren, finalSize, limitingSpacePar, orientation);

            var offsetOrthogonal = 0.0;
            foreach (var wrappedElementLine in wrappedElementsInfo.WrappedElementLines)
            {
                // Each line gets a band that spans the whole limit along the orientation, is as
                // thick as the line's thickest child, and starts at the running offset across the
                // lines.
                var adjustedSize = isHorizontal ? new Size(limitingSpacePar, wrappedElementLine.MeasuredExtentAdj) : new Size(wrappedElementLine.MeasuredExtentAdj, limitingSpacePar);

                Rect rectangle = isHorizontal ? new Rect(new Point(0, offsetOrthogonal), adjustedSize) : new Rect(new Point(offsetOrthogonal, 0), adjustedSize);

                var centreSpace = limitingSpacePar - wrappedElementLine.MeasuredExtentPar;
                Func<UIElement, bool> isCentreAligned = isHorizontal ? IsCentreAlignedElementHorizontal : IsCentreAlignedElementVertical;
                var numberOfCentreAligned = wrappedElementLine.Count(e => isCentreAligned(e));
                var unitSpace = centreSpace / (numberOfCentreAligned + 1);

                foreach (var child in wrappedElementLine)
                {
                    var childMeasureWidth = child.DesiredSize.Width;
                    var childMeasureheight = child.DesiredSize.Height;
                    var xPosition = 0.0;
                    var yPosition = 0.0;

                    var hAlign = (HorizontalAlignment)child.GetValue(FrameworkElement.HorizontalAlignmentProperty);
                    var vAlign = (VerticalAlignment)child.GetValue(FrameworkElement.VerticalAlignmentProperty);

                    // For a vertical panel the switches below work on the transposed line, with
                    // sizes and alignments swapped; both alignment enums share start, centre, end,
                    // stretch numbering.
                    var lineRect = rectangle;
                    if (!isHorizontal)
                    {
                        lineRect = new Rect(rectangle.Top, rectangle.Left, rectangle.Height, rectangle.Width);
                        (childMeasureWidth, childMeasureheight) = (childMeasureheight, childMeasureWidth);
                        (hAlign, vAlign) = ((HorizontalAlignment)vAlign, (VerticalAlignment)hAlign);
                    }

                    // Left puts the child at the start of what is left of the band, Right puts it
                    // against the band's far end, and Center or Stretch puts it at the start plus
                    // one share of the free space.
                    switch (hAlign)
                    {
                        case HorizontalAlignment.Left:
                            xPosition = lineRect.Left;
                            break;

                        case HorizontalAlignment.Right:
                            xPosition = lineRect.Right - childMeasureWidth;
                            break;

                        default:
                            xPosition = lineRect.Left + unitSpace;
                            break;
                    }

                    switch (vAlign)
                    {
                        case VerticalAlignment.Top:
                            yPosition = lineRect.Top;
                            break;

                        case VerticalAlignment.Bottom:
                            yPosition = lineRect.Bottom - childMeasureheight;
                            break;

                        default:
                            yPosition = lineRect.Top + 0.5 * (lineRect.Height - childMeasureheight);
                            break;
                    }

                    if (!isHorizontal)
                    {
                        (xPosition, yPosition) = (yPosition, xPosition);
                    }

                    // The child is given its desired size in every case; alignment only moves it,
                    // and Stretch does not enlarge it.
                    var childRect = new Rect(new Point(xPosition, yPosition), child.DesiredSize);
                    // The band's start moves to the child's far edge, so the next child begins
                    // after this one. In the 100 example, the first centred child of width 30 sits
                    // at 10, and the band then starts at 40 with width 60.
                    var arrangeOffset = isHorizontal ? new Vector(childRect.Right - rectangle.Left, 0) : new Vector(0, childRect.Bottom - rectangle.Top);
                    rectangle.Offset(arrangeOffset);

                    if (isHorizontal)
                    {
                        // Shrinking the band by the same offset keeps its far end fixed, so Right
                        // alignment still targets the end of the line. The clamp keeps the width
                        // at zero or above when a child reaches past the band's end.
                        rectangle.Width = Math.Max(0, rectangle.Width - arrangeOffset.X);
                    }
                    else
                    {
                        rectangle.Height = Math.Max(0, rectangle.Height - arrangeOffset.Y);
                    }

                    child.Arrange(childRect);
                }

                // The next line starts after this line's thickness.
                offsetOrthogonal += wrappedElementLine.MeasuredExtentAdj;
            }

            return finalSize;
        }

        /// <summary>
        /// Does the layout of the wrapping elements including the wrapping into lines
        /// </summary>
        private static WrappedElementsInfo WrappingElementsLayout(UIElementCollection internalChildren, Size availableSize, double availableSpacePar, Orientation orientation)
        {
            // Hidden children still take part in wrapping; only Collapsed ones are left out. This
            // list tracks the children that are not yet placed, and the loop ends when it is
            // empty.
            var visibleInternalChildren = internalChildren
                .OfType<UIElement>()
                .Where(c => c.Visibility != Visibility.Collapsed)
                .ToList();

            var orderedElements = visibleInternalChildren
                .OrderBy(e => GetWrapIndex(e))
                .ToList();

            var wrappedElementLines = new List<WrappedElementsLine>();
            var totalPar = 0.0;
            var totalAdj = 0.0;
            bool isHorizontal = (orientation == Orientation.Horizontal);

            // The do-while runs at least once, so with no visible children it produces one empty
            // line and a measured size of 0 by 0.
            do
            {
                var wrappedElementsLine = new WrappedElementsLine();
                // The candidates are the longest prefix of the remaining children whose lengths,
                // summed, fit the limit. With a limit of 100 and lengths 40, 50 and 30, the first
                // pass gets the first two children and the next pass gets the third alone.
                var elementsInLine = GetElementsInLine(orderedElements, availableSize, availableSpacePar, isHorizontal);
                // Intersect keeps the elements in WrapIndex order when filling this line.
                var lineElements = orderedElements.Intersect(elementsInLine).ToList();

                // If even the first remaining child is longer than the limit, it goes on a line by
                // itself, so every pass places at least one child and the loop ends.
                if (lineElements.Count == 0 && orderedElements.Count > 0)
                {
                    lineElements.Add(orderedElements.First());
                }

                while (lineElements.Count > 0)
                {
                    var currentElement = lineElements.First();
                    currentElement.Measure(availableSize);
                    var currentMeasure = currentElement.DesiredSize;
                    var currentLength = isHorizontal ? currentMeasure.Width : currentMeasure.Height;
                    var orthoLength = isHorizontal ? currentMeasure.Height : currentMeasure.Width;

                    // A child that would overflow a non-empty line is left for the next line; the
                    // first child of a line is accepted whatever its length.
                    if (wrappedElementsLine.Count > 0 && wrappedElementsLine.MeasuredExtentPar + currentLength > availableSpacePar)
                    {
                        break;
                    }

                    lineElements.Remove(currentElement);
                    // Placed children are removed from all three lists, so later passes see only
                    // what is left.
                    visibleInternalChildren.Remove(currentElement);
                    orderedElements.Remove(currentElement);

                    wrappedElementsLine.Add(currentElement);
                    wrappedElementsLine.MeasuredExtentAdj = Math.Max(wrappedElementsLine.MeasuredExtentAdj, orthoLength);
                    wrappedElementsLine.MeasuredExtentPar += currentLength;
                }

                // The size along the orientation adds up the lengths of all the lines, and the
                // size across it adds up their thicknesses.
                totalPar += wrappedElementsLine.MeasuredExtentPar;
                totalAdj += wrappedElementsLine.MeasuredExtentAdj;
                wrappedElementLines.Add(wrappedElementsLine);
            }
            while (visibleInternalChildren.Count > 0);

            var measuredSize = new Size(isHorizontal ? totalPar : totalAdj, isHorizontal ? totalAdj : totalPar);

            return new WrappedElementsInfo(wrappedElementLines, measuredSize);
        }

        /// <summary>
        /// Gets a collection of elements that can fit in a wrapping line for a certain space limited only by their orientation
        /// </summary>
        private static IList<UIElement> GetElementsInLine(IList<UIElement> children, Size availableSize, double availableSpacePar, bool isHorizontal)
        {
            var elttsInLine = new List<UIElement>();

            var lineLength = 0.0;
            foreach (UIElement child in children)
            {
                child.Measure(availableSize);

                var currentLength = isHorizontal ? child.DesiredSize.Width : child.DesiredSize.Height;
                lineLength += currentLength;

                // A NaN limit fails every comparison, so the result is empty and the caller falls
                // back to one child per line. An infinite limit lets every child fit on one line.
                if (!(lineLength <= availableSpacePar))
                {
                    break;
                }

                elttsInLine.Add(child);
            }

            return elttsInLine;
        }

        /// <summary>
        /// Stretch counts as centred here, so stretched children share the free space of the line
        /// in the same way as centred ones.
        /// </summary>
        private static bool IsCentreAlignedElementHorizontal(UIElement e)
        {
            var a = (HorizontalAlignment)e.GetValue(FrameworkElement.HorizontalAlignmentProperty);
            return a == HorizontalAlignment.Center || a == HorizontalAlignment.Stretch;
        }

        private static bool IsCentreAlignedElementVertical(UIElement e)
        {
            var a = (VerticalAlignment)e.GetValue(FrameworkElement.VerticalAlignmentProperty);
            return a == VerticalAlignment.Center || a == VerticalAlignment.Stretch;
        }

        /// <summary>
        /// True when either side is infinite or NaN, which is when measure needs the wrap layout to
        /// choose a size.
        /// </summary>
        private static bool InvalidMeasuredSize(Size measuredSize)
        {
            return double.IsInfinity(measuredSize.Width) || double.IsNaN(measuredSize.Width) ||
                   double.IsInfinity(measuredSize.Height) || double.IsNaN(measuredSize.Height);
        }

        /// <summary>
        /// Picks the side that limits line length; any orientation value other than the two named
        /// ones gives 0.
        /// </summary>
        private static double LimitingSpaceForOrientation(Orientation orientation, Size availableSize)
        {
            var limitingSpacePar = 0.0;

            switch (orientation)
            {
                case Orientation.Horizontal:
                    limitingSpacePar = availableSize.Width;
                    break;

                case Orientation.Vertical:
                    limitingSpacePar = availableSize.Height;
                    break;
            }

            return limitingSpacePar;
        }

        /// <summary>
        /// One wrapped line: its children in placement order, their summed length along the
        /// orientation, and the thickness of its thickest child across it.
        /// </summary>
        private class WrappedElementsLine : List<UIElement>
        {
            /// <summary>
            /// Gets or sets the measured length along the orientation
            /// </summary>
            public double MeasuredExtentPar { get; set; }

            /// <summary>
            /// Gets or sets the measured extent orthogonal to the orientation
            /// </summary>
            public double MeasuredExtentAdj { get; set; }
        }

        /// <summary>
        /// Result of one wrap pass: the lines in stacking order and the total size they need.
        /// </summary>
        private struct WrappedElementsInfo
        {
            public WrappedElementsInfo(List<WrappedElementsLine> wrappedElementLines, Size measuredSize) : this()
            {
                this.WrappedElementLines = wrappedElementLines;
                this.MeasuredSize = measuredSize;
            }

            public List<WrappedElementsLine> WrappedElementLines { get; private set; }

            public Size MeasuredSize { get; private set; }
        }
    }
}

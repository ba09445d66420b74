using System;
using System.Windows;
using System.Windows.Controls;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Sizes every child to the same rectangle, whose width and height keep an aspect ratio taken
    /// from one child's attached AspectRatio.
    /// </summary>
    public class ConserveAspectRatioPanel : Panel
    {
        /// <summary>
        /// Aspect ratio attached property
        /// </summary>
        public static readonly DependencyProperty AspectRatioProperty =
            DependencyProperty.RegisterAttached(
                "AspectRatio",
                typeof(double),
                typeof(ConserveAspectRatioPanel),
                new FrameworkPropertyMetadata(1.0,
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        /// <summary>
        /// Helper for setting value property on a dependency object.
        /// </summary>
        public static void SetAspectRatio(DependencyObject obj, double value)
        {
            obj.SetValue(AspectRatioProperty, value);
        }

        /// <summary>
        /// Helper for getting value property on a dependency object.
        /// </summary>
        public static double GetAspectRatio(DependencyObject obj)
        {
            return (double)obj.GetValue(AspectRatioProperty);
        }

        /// <summary>
        /// OnMeasure override
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            double width = availableSize.Width;
            double height = availableSize.Height;
            Size measureSize;

            if (this.Children.Count > 0)
            {
                const double defaultAspect = 1d;
                var aspect = defaultAspect;

                //get value
                foreach (DependencyObject child in this.Children)
                {
                    var childAspect = GetAspectRatio(child);

                    if (childAspect != defaultAspect)
                    {
                        aspect = childAspect;
                        break;
                    }
                }

                if (double.IsInfinity(width) && double.IsInfinity(height))
                {
                    //no constraint: take width from the children's own desired size.
                    width = 0d;
                    foreach (UIElement child in this.Children)
                    {
                        child.Measure(availableSize);
                        width = Math.Max(width, child.DesiredSize.Width);
                    }
                    height = aspect * width;
                }

                //resolve size
                var inverseAspectHeight = aspect * width;

                if (inverseAspectHeight > height)
                {
                    //height restricts.
                    width = height / aspect;
                }
                else
                {
                    //calculate height.
                    height = inverseAspectHeight;
                }
            }
            else
            {
                //no children: an unbounded side takes no space.
                width = double.IsInfinity(width) ? 0d : width;
                height = double.IsInfinity(height) ? 0d : height;
            }

            //size to use for measuring children (and ourself).
            measureSize = new Size(width, height);

            foreach (UIElement child in this.Children)
            {
                child.Measure(measureSize);
            }

            return measureSize;
        }

        /// <summary>
        /// OnArrange override
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (this.Children == null || this.Children.Count == 0)
            {
                return finalSize;
            }
            
            //from our measure.
            var size = this.DesiredSize;

            foreach (UIElement element in this.Children)
            {
                element.Arrange(new Rect(0, 0, size.Width, size.Height));
            }

            return size;
        }
    }
}

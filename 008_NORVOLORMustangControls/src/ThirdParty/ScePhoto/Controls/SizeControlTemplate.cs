/*
 * Pairs a control template with a width range and a height range. IsSelectable reports whether a
 * given size falls inside both ranges.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NORVOLOR.Mustang.Controls.ThirdParty.ScePhoto.Controls
{
    public class SizeControlTemplate
    {
        ControlTemplate controlTemplate;
        double minWidth;
        double maxWidth;
        double minHeight;
        double maxHeight;

        /// <summary>
        /// Minimums stay 0 and maximums start at infinity, so a new instance accepts every size
        /// from zero up until bounds are set.
        /// </summary>
        public SizeControlTemplate()
        {
            maxWidth = Double.PositiveInfinity;
            maxHeight = Double.PositiveInfinity;
        }

        public ControlTemplate Template
        {
            get { return controlTemplate; }
            set { controlTemplate = value; }
        }

        public double MinWidth
        {
            get { return minWidth; }
            set { minWidth = value; }
        }

        public double MaxWidth
        {
            get { return maxWidth; }
            set { maxWidth = value; }
        }

        public double MinHeight
        {
            get { return minHeight; }
            set { minHeight = value; }
        }

        public double MaxHeight
        {
            get { return maxHeight; }
            set { maxHeight = value; }
        }

        public bool IsSelectable(Size size)
        {
            // Bounds are inclusive at both ends and are checked with DoubleUtilities' "or close"
            // comparisons, so a width equal to MaxWidth still qualifies.
            return DoubleUtilities.LessThanOrClose(minWidth, size.Width) &&
                DoubleUtilities.GreaterThanOrClose(maxWidth, size.Width) &&
                DoubleUtilities.LessThanOrClose(minHeight, size.Height) &&
                DoubleUtilities.GreaterThanOrClose(maxHeight, size.Height);
        }
    }
}

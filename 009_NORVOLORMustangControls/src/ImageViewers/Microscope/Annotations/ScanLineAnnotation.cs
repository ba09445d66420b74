/*
 * Holds the top and bottom positions of a scan line, its colour and an integer tag as WPF
 * dependency properties, so they can be bound, styled or animated. None of the registrations
 * supplies metadata, so an unset position reads null, an unset colour reads the default Color, and
 * an unset tag reads 0. As with any DependencyObject, GetValue and SetValue must be called on the
 * thread that owns the object.
 */
using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Annotations
{
    public class ScanLineAnnotation : DependencyObject
    {
        // Using a DependencyProperty as the backing store for ScanLineTopPosition.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ScanLineTopPositionProperty =
            DependencyProperty.Register("ScanLineTopPosition", typeof(double?), typeof(ScanLineAnnotation));

        public double? ScanLineTopPosition
        {
            get
            {
                return (double?)GetValue(ScanLineTopPositionProperty);
            }

            set
            {
                SetValue(ScanLineTopPositionProperty, value);
            }
        }

        // Using a DependencyProperty as the backing store for ScanLineBottomPosition.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ScanLineBottomPositionProperty =
            DependencyProperty.Register("ScanLineBottomPosition", typeof(double?), typeof(ScanLineAnnotation));

        public double? ScanLineBottomPosition
        {
            get
            {
                return (double?)GetValue(ScanLineBottomPositionProperty);
            }

            set
            {
                SetValue(ScanLineBottomPositionProperty, value);
            }
        }

        /// <summary>
        /// Registered as a nullable Color while the CLR property is a plain Color; a boxed Color is
        /// a valid value for the nullable type, so the setter's value is accepted.
        /// </summary>
        public static readonly DependencyProperty ScanLineColorProperty =
            DependencyProperty.Register("ScanLineColor", typeof(System.Windows.Media.Color?), typeof(ScanLineAnnotation));

        public Color ScanLineColor
        {
            get
            {
                // An unset value is null, and GetValueOrDefault turns it into default(Color), with
                // all channels 0.
                return ((Color?)GetValue(ScanLineColorProperty)).GetValueOrDefault();
            }

            set
            {
                SetValue(ScanLineColorProperty, value);
            }
        }

        /// <summary>
        /// Registered under the name "Tag" on this type; it is unrelated to any Tag member of other
        /// WPF classes.
        /// </summary>
        public static readonly DependencyProperty TagProperty =
            DependencyProperty.Register("Tag", typeof(int), typeof(ScanLineAnnotation));

        public int Tag
        {
            get
            {
                return (int)GetValue(TagProperty);
            }

            set
            {
                SetValue(TagProperty, value);
            }
        }

    }
}

/*
 * Defines two WPF attached properties, each with static Get and Set accessors, registered with the
 * Inherits option so a value set on an element flows down to descendants that have no value of
 * their own.
 */
using System.Windows;

namespace NORVOLOR.Mustang.Controls.Utilities
{
    public static class StyleOptions
    {
        /// <summary>
        /// Defaults to true, so every element reports interactive until some ancestor or the
        /// element itself sets it to false.
        /// </summary>
        public static readonly DependencyProperty IsViewInteractiveProperty =
            DependencyProperty.RegisterAttached(
                "IsViewInteractive",
                typeof(bool),
                typeof(StyleOptions),
                new FrameworkPropertyMetadata(
                    true,
                    FrameworkPropertyMetadataOptions.Inherits)
                );

        public static bool GetIsViewInteractive(DependencyObject d)
        {
            // The cast cannot fail for a stored value because the property is registered with type
            // bool.
            return (bool) d.GetValue(IsViewInteractiveProperty);
        }
        public static void SetIsViewInteractive(DependencyObject d, bool value)
        {
            d.SetValue(IsViewInteractiveProperty, value);
        }

        /// <summary>
        /// Defaults to NaN, and since NaN never equals itself, an unset value can only be detected
        /// with double.IsNaN.
        /// </summary>
        public static readonly DependencyProperty DpiScaleOverrideProperty =
            DependencyProperty.RegisterAttached(
                "DpiScaleOverride",
                typeof(double),
                typeof(StyleOptions),
                new FrameworkPropertyMetadata(
                    double.NaN,
                    FrameworkPropertyMetadataOptions.Inherits)
                );

        public static double GetDpiScaleOverride(DependencyObject d)
        {
            return (double) d.GetValue(DpiScaleOverrideProperty);
        }

        public static void SetDpiScaleOverride(DependencyObject d, double value)
        {
            d.SetValue(DpiScaleOverrideProperty, value);
        }
    }
}

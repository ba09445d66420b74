/*
 * Attaches a string help topic identifier to any WPF element through an attached property, read
 * and written by the static accessor pair.
 */
using System.Windows;

namespace NORVOLOR.Mustang.Controls.Help
{
    public static class ContextHelp
    {
        /// <summary>
        /// Registered without metadata, so an unset element yields null and setting a value runs no
        /// callback.
        /// </summary>
        public static readonly DependencyProperty TopicIdProperty =
            DependencyProperty.RegisterAttached(
            "TopicId", typeof(string), typeof(ContextHelp));

        public static string GetTopicId(DependencyObject obj)
        {
            return (string)obj.GetValue(TopicIdProperty);
        }

        public static void SetTopicId(DependencyObject obj, string value)
        {
            obj.SetValue(TopicIdProperty, value);
        }
    }
}

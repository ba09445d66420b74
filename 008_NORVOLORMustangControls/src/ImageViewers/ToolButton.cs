/*
 * Describes a tool entry as data: the tool object, the content shown for it and a tooltip string.
 * It derives from DependencyObject rather than a control, so it has no visual of its own, but its
 * values can be set or bound in XAML. The ContentProperty attribute lets markup give the content
 * as the element body.
 */
using System.Windows;
using System.Windows.Markup;

namespace NORVOLOR.Mustang.Controls.ImageViewers
{
    [ContentProperty("Content")]
    public class ToolButton: DependencyObject
    {
        public object Tool
        {
            get
            {
                return GetValue(ToolProperty);
            }
            set
            {
                SetValue(ToolProperty, value);
            }
        }

        public object Content
        {
            get
            {
                return GetValue(ContentProperty);
            }
            set
            {
                SetValue(ContentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the tool button's tool tip.
        /// </summary>
        /// <value>The tool tip.</value>
        public string ToolTip
        {
            get
            {
                return (string)GetValue(ToolTipProperty);
            }
            set
            {
                SetValue(ToolTipProperty, value);
            }
        }

        /// <summary>
        /// All three properties default to null and have no change callback, so setting a value
        /// only stores it. Any reaction comes from whatever reads or binds to them.
        /// </summary>
        public static readonly DependencyProperty ToolProperty =
            DependencyProperty.Register("Tool", typeof(object), typeof(ToolButton), new System.Windows.UIPropertyMetadata((System.Windows.PropertyChangedCallback)null));

        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(ToolButton), new System.Windows.UIPropertyMetadata((System.Windows.PropertyChangedCallback)null));

        public static readonly DependencyProperty ToolTipProperty =
            DependencyProperty.Register("ToolTip", typeof(string), typeof(ToolButton), new System.Windows.UIPropertyMetadata((System.Windows.PropertyChangedCallback)null));
    }
}

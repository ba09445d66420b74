using System.Windows;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Annotations
{
    /// <summary>
    /// Cursor echo shown on linked views. Its position defaults to (-1, 1) and it is visible by
    /// default.
    /// </summary>
    public class ShadowCursorAnnotation : DependencyObject
    {
        #region Concrete properties


        public Point ShadowCursorPosition
        {
            get
            {
                return (Point)GetValue(ShadowCursorPositionProperty);
            }

            set
            {
                SetValue(ShadowCursorPositionProperty, value);
            }
        }

        // Using a DependencyProperty as the backing store for ShadowCursorPosition.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ShadowCursorPositionProperty =
            DependencyProperty.Register("ShadowCursorPosition", typeof(Point), typeof(ShadowCursorAnnotation), new UIPropertyMetadata(new Point(-1, 1)));



        public Visibility ShadowCursorVisibility
        {
            get
            {
                return (Visibility)GetValue(ShadowCursorVisibilityProperty);
            }

            set
            {
                SetValue(ShadowCursorVisibilityProperty, value);
            }
        }

        // Using a DependencyProperty as the backing store for ShadowCursorVisibility.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ShadowCursorVisibilityProperty =
            DependencyProperty.Register("ShadowCursorVisibility", typeof(Visibility), typeof(ShadowCursorAnnotation), new UIPropertyMetadata(Visibility.Visible));

        #endregion
    }
}

/*
 * Lets bound code close the dialog that hosts a UserControl. When DialogShouldClose changes to
 * true, the behaviour finds the window containing its associated control and sets that window's
 * DialogResult to true, which closes a window shown with ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace NORVOLOR.Mustang.Controls.Behaviours
{
    public class CloseDialogBehaviour : Behavior<UserControl>
    {
        public bool DialogShouldClose
        {
            get { return (bool)GetValue(DialogShouldCloseProperty); }
            set { SetValue(DialogShouldCloseProperty, value); }
        }

        /// <summary>
        /// The default is false, and the callback runs only when the value actually changes, so the
        /// value must go back to false before another true can act.
        /// </summary>
        public static readonly DependencyProperty DialogShouldCloseProperty =
                DependencyProperty.Register("DialogShouldClose", typeof(bool), typeof(CloseDialogBehaviour), new PropertyMetadata(false, DialogShouldCloseChanged));

        private static void DialogShouldCloseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var closeBehavior = d as CloseDialogBehaviour;

            if (closeBehavior == null)
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                Window parentWindow = FindParentWindow(closeBehavior.AssociatedObject);

                if (parentWindow != null)
                    parentWindow.DialogResult = true;
            }
        }

        private static Window FindParentWindow(DependencyObject control)
        {
            Window parent = Window.GetWindow(control);

            return parent;
        }
    }
}

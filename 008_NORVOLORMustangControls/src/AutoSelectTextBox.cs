using System.Windows.Controls;
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// A text box that selects all its text when it gets the keyboard focus, also by a click.
    /// </summary>
    public class AutoSelectTextBox : TextBox
    {
        /// <inheritdoc />
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            SelectAll();
        }

        /// <inheritdoc />
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The first click only focuses the box, so that the selection made on focus stays.
            if (!IsKeyboardFocusWithin)
            {
                Focus();
                e.Handled = true;
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }
    }
}

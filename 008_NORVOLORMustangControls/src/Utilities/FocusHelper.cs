using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace NORVOLOR.Mustang.Controls.Utilities
{
    /// <summary>
    /// This class is here to help with giving a particular UI control the keyboard focus.
    /// </summary>
    public static class FocusHelper
    {
        /// <summary>
        /// The element must not be null, because its Dispatcher is read at once.
        /// </summary>
        public static void FocusElement(DependencyObject inputElement)
        {
            // Focus is deferred to Render priority so a control that was only just created or
            // shown has been laid out before it takes focus.
            inputElement.Dispatcher.BeginInvoke((Action)(() =>
            {
                // If the element does not implement IInputElement, null is passed to
                // Keyboard.Focus.
                Keyboard.Focus(inputElement as IInputElement);
            }), DispatcherPriority.Render);
        }
    }
}

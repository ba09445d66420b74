using System.Windows;
using System.Windows.Controls;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Button to show elements in the periodic table element view
    /// </summary>
    public class PeriodicButton : Button
    {
        /// <summary>
        /// Tells the current state of the button .The button can be None or Selected or Unselected state.
        /// </summary>
        public static readonly DependencyProperty CurrentStateProperty;

        /// <summary>
        /// Registered under the name "MinimisedState", which matches the CLR wrapper below rather
        /// than the field name, so bindings and styles must use "MinimisedState".
        /// </summary>
        public static readonly DependencyProperty CurrentMinimisedStateProperty;


        static PeriodicButton()
        {
            CurrentStateProperty = DependencyProperty.Register(
                "CurrentState",
                typeof(BUTTON_STATE),
                typeof(PeriodicButton),
                new FrameworkPropertyMetadata(BUTTON_STATE.None, FrameworkPropertyMetadataOptions.None, CurrentStatePropertyChanged));

            // Shares the CurrentState change callback, so a change to either property triggers the
            // same redraw.
            CurrentMinimisedStateProperty = DependencyProperty.Register(
               "MinimisedState",
               typeof(bool),
               typeof(PeriodicButton),
               new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, CurrentStatePropertyChanged));

            // Points the default style key at this type so the control picks up its own theme
            // style instead of the plain Button template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PeriodicButton), new FrameworkPropertyMetadata(typeof(PeriodicButton)));
        }

        public PeriodicButton()
            : base()
        {
        }

        /// <summary>
        /// The current state (None or Selected or Unselected)of the button.
        /// </summary>
        public BUTTON_STATE CurrentState
        {
            get { return (BUTTON_STATE)GetValue(CurrentStateProperty); }
            set { SetValue(CurrentStateProperty, value); }
        }

        public bool MinimisedState
        {
            get { return (bool)GetValue(CurrentMinimisedStateProperty); }
            set { SetValue(CurrentMinimisedStateProperty, value); }
        }

        /// <summary>
        /// Event that is triggered when the current state value is changed.
        /// Updates the button state based on the new state.
        /// </summary>
        private static void CurrentStatePropertyChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared, so the target is cast and skipped if it is not a
            // PeriodicButton.
            var periodicButton = depObj as PeriodicButton;

            if (periodicButton != null)
            {
                periodicButton.OnStateChange();
            }
        }

        /// <summary>
        /// Only invalidates rendering; layout and measure are left untouched.
        /// </summary>
        private void OnStateChange()
        {
            // refresh control rendering
            InvalidateVisual();
        }

    }
}

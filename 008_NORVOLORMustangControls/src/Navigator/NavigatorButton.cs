using System.Windows;
using System.Windows.Controls;

namespace NORVOLOR.Mustang.Controls.Navigator
{
    /// <summary>
    /// Contains a single navigator button
    /// </summary>
    public class NavigatorButton : RadioButton
    {
        /// <summary>
        /// Dependency property, identifies if this if the first step in the
        /// navigator
        /// </summary>
        public static readonly DependencyProperty IsFirstStepProperty =
            DependencyProperty.Register("IsFirstStep", typeof(bool), typeof(NavigatorButton));

        /// <summary>
        /// Gets or sets a value indicating if this is the first step
        /// in the UI section.
        /// </summary>
        public bool IsFirstStep
        {
            // The value is unboxed from the dependency property. It is false unless set, because
            // the registration gives no default.
            get { return (bool)GetValue(IsFirstStepProperty); }
            set { SetValue(IsFirstStepProperty, value); }
        }
    }
}

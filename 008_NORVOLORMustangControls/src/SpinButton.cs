/*
 * Builds a WPF number box: a text box bound two-way to Value plus two repeat buttons that add or
 * subtract Increment. Every write to Value, whether typed, stepped or bound, passes through
 * CoerceValue, which clamps it into the Minimum–Maximum range. When either limit changes,
 * OnRangeChanged re-runs that coercion so Value follows the new range. Value binds two-way by
 * default, so a clamped result flows back to a bound source.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// A number box with up and down buttons that step the value between a minimum and a maximum.
    /// </summary>
    public class SpinButton : UserControl
    {
        /// <summary>The value.</summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double), typeof(SpinButton),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, CoerceValue));

        /// <summary>The smallest value.</summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum), typeof(double), typeof(SpinButton), new PropertyMetadata(0.0, OnRangeChanged));

        /// <summary>The largest value.</summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum), typeof(double), typeof(SpinButton), new PropertyMetadata(100.0, OnRangeChanged));

        /// <summary>The step of one button press.</summary>
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
            nameof(Increment), typeof(double), typeof(SpinButton), new PropertyMetadata(1.0));

        /// <summary>Builds the box and its buttons.</summary>
        public SpinButton()
        {
            var text = new AutoSelectTextBox { VerticalContentAlignment = VerticalAlignment.Center };
            // Source is the control itself, so the box works whatever DataContext is set;
            // current-culture conversion makes the decimal separator follow the user's locale.
            text.SetBinding(TextBox.TextProperty, new Binding(nameof(Value)) { Source = this, Mode = BindingMode.TwoWay, ConverterCulture = CultureInfo.CurrentCulture });
            var up = new RepeatButton { Content = "\u25B2", FontSize = 6, Padding = new Thickness(2, 0, 2, 0) };
            // A held RepeatButton keeps raising Click; coercion stops the value at the limit, e.g.
            // Value 99.5 with Increment 1 and Maximum 100 gives 100.5, clamped to 100.
            up.Click += (s, e) => Value += Increment;
            var down = new RepeatButton { Content = "\u25BC", FontSize = 6, Padding = new Thickness(2, 0, 2, 0) };
            down.Click += (s, e) => Value -= Increment;
            var buttons = new UniformGrid { Rows = 2, Columns = 1 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            // The Auto column fits the buttons, and the default star column gives the text box the
            // remaining width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // The text box stays in the default column 0.
            Grid.SetColumn(buttons, 1);
            grid.Children.Add(text);
            grid.Children.Add(buttons);
            Content = grid;
        }

        /// <summary>Gets or sets the value.</summary>
        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>Gets or sets the smallest value.</summary>
        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        /// <summary>Gets or sets the largest value.</summary>
        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        /// <summary>Gets or sets the step of one button press.</summary>
        public double Increment
        {
            get => (double)GetValue(IncrementProperty);
            set => SetValue(IncrementProperty, value);
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            var spin = (SpinButton)d;
            // If Minimum exceeds Maximum, Minimum wins: Minimum 10, Maximum 5 and base 7 give
            // Min(5,7)=5, then Max(10,5)=10.
            return Math.Max(spin.Minimum, Math.Min(spin.Maximum, (double)baseValue));
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // WPF coerces from the stored base value, so Value 80, then Maximum 50 shows 50, and
            // restoring Maximum 100 brings back 80.
            d.CoerceValue(ValueProperty);
        }
    }
}

using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace NORVOLOR.Extender.WPF.Testharness
{
    /// <summary>
    /// A combo of the named colours, each shown as a swatch and its name; the choice is
    /// <see cref="SelectedColor"/>.
    /// </summary>
    public class ColorPickerCombo : ComboBox
    {
        /// <summary>
        /// The chosen colour; it binds two-way by default. A colour without a name selects no item.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color), typeof(ColorPickerCombo),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorPickerCombo"/> class.
        /// </summary>
        public ColorPickerCombo()
        {
            foreach (PropertyInfo property in typeof(Colors).GetProperties())
            {
                var color = (Color)property.GetValue(null, null);
                var swatch = new StackPanel { Orientation = Orientation.Horizontal };
                swatch.Children.Add(new Rectangle { Width = 16, Height = 12, Margin = new Thickness(0, 0, 4, 0), Fill = new SolidColorBrush(color), Stroke = Brushes.Gray });
                swatch.Children.Add(new TextBlock { Text = property.Name });
                Items.Add(new ComboBoxItem { Content = swatch, Tag = color });
            }

            SelectItem(SelectedColor);
        }

        /// <summary>
        /// Gets or sets the chosen colour.
        /// </summary>
        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        /// <summary>
        /// Makes the chosen item's colour the selected colour.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var item = SelectedItem as ComboBoxItem;
            if (item != null)
            {
                SelectedColor = (Color)item.Tag;
            }
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ColorPickerCombo)d).SelectItem((Color)e.NewValue);
        }

        private void SelectItem(Color color)
        {
            SelectedItem = Items.Cast<ComboBoxItem>().FirstOrDefault(i => (Color)i.Tag == color);
        }
    }
}

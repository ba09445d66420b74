using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NORVOLOR.Extender.Controls.Styles;

namespace NORVOLOR.Extender.Controls
{
    /// <summary>
    /// A combo of elements, by default 1 to 103, whose choice is the atomic number
    /// <see cref="CurrentElement"/>. Colours and font size come from <see cref="ElementComboStyle"/>.
    /// </summary>
    public class ElementCombo : ComboBox, INotifyPropertyChanged
    {
        /// <summary>
        /// The current element's atomic number, 0 for none; it binds two-way by default.
        /// </summary>
        public static readonly DependencyProperty CurrentElementProperty = DependencyProperty.Register(
            "CurrentElement", typeof(int), typeof(ElementCombo),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentElementChanged));

        /// <summary>
        /// The atomic numbers the combo offers; null offers 1 to 103.
        /// </summary>
        public static readonly DependencyProperty ElementsProperty = DependencyProperty.Register(
            "Elements", typeof(IEnumerable<int>), typeof(ElementCombo), new PropertyMetadata(null, OnElementsChanged));

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementCombo"/> class.
        /// </summary>
        public ElementCombo()
        {
            Background = new SolidColorBrush(ElementComboStyle.Background);
            Foreground = new SolidColorBrush(ElementComboStyle.Foreground);
            FontSize = ElementComboStyle.ComboFontSize;
            FillItems();
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the current element's atomic number, 0 for none.
        /// </summary>
        public int CurrentElement
        {
            get { return (int)GetValue(CurrentElementProperty); }
            set { SetValue(CurrentElementProperty, value); }
        }

        /// <summary>
        /// Gets or sets the atomic numbers the combo offers; null offers 1 to 103.
        /// </summary>
        public IEnumerable<int> Elements
        {
            get { return (IEnumerable<int>)GetValue(ElementsProperty); }
            set { SetValue(ElementsProperty, value); }
        }

        /// <summary>
        /// Makes the chosen element the current one.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var element = SelectedItem as ElementInfo;
            if (element != null)
            {
                CurrentElement = element.AtomicNumber;
            }
        }

        private static void OnCurrentElementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var combo = (ElementCombo)d;
            combo.SelectCurrent();
            combo.PropertyChanged?.Invoke(combo, new PropertyChangedEventArgs("CurrentElement"));
        }

        private static void OnElementsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ElementCombo)d).FillItems();
        }

        private void FillItems()
        {
            ItemsSource = (Elements ?? Enumerable.Range(1, 103)).Select(z => new ElementInfo(z)).ToList();
            SelectCurrent();
        }

        private void SelectCurrent()
        {
            SelectedItem = ((IEnumerable<ElementInfo>)ItemsSource).FirstOrDefault(i => i.AtomicNumber == CurrentElement);
        }
    }
}

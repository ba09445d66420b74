using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NORVOLOR.Extender.Controls.Styles;
using NORVOLOR.Mustang.Controls;

namespace NORVOLOR.Extender.Controls
{
    /// <summary>
    /// A periodic table of the elements 1 to 103: the periodic table of NORVOLOR.Controls, its
    /// elements laid out where <see cref="PeriodicTableElement"/> places them. Each element is
    /// unset, included or excluded; a click selects it and steps it from unset to included to
    /// excluded and back. In single selection mode an element newly included leaves it the only
    /// one included. Colours and fonts come from <see cref="PeriodicTableStyle"/>.
    /// </summary>
    public class PeriodicTableControl : UserControl, INotifyPropertyChanged
    {
        private const int LastElement = 103;

        private readonly Dictionary<int, Border> cells = new Dictionary<int, Border>();
        private readonly Dictionary<int, Color> elementColors = new Dictionary<int, Color>();
        private int selectedElement;
        private bool showElementColors;

        /// <summary>
        /// Initializes a new instance of the <see cref="PeriodicTableControl"/> class, every
        /// element unset.
        /// </summary>
        public PeriodicTableControl()
        {
            IncludedElements = new ObservableCollection<int>();
            ExcludedElements = new ObservableCollection<int>();
            UnsetElements = new ObservableCollection<int>(Enumerable.Range(1, LastElement));
            IncludedElements.CollectionChanged += (s, e) => UpdateCells();
            ExcludedElements.CollectionChanged += (s, e) => UpdateCells();
            SelectionMode = SelectionMode.Single;
            Background = new SolidColorBrush(PeriodicTableStyle.BackgroundColor);

            var table = new PeriodicTable { ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(ElementPanel))) };
            table.Background = Brushes.Transparent;
            ScrollViewer.SetHorizontalScrollBarVisibility(table, ScrollBarVisibility.Disabled);
            ScrollViewer.SetVerticalScrollBarVisibility(table, ScrollBarVisibility.Disabled);
            for (int z = 1; z <= LastElement; z++)
            {
                var info = LookupElementInfo(z);
                var cell = new Border
                {
                    Margin = new Thickness(1),
                    BorderThickness = new Thickness(1),
                    Tag = new PeriodicTableElement(z, info.ElementName, info.ElementSymbol),
                    Child = new TextBlock
                    {
                        Text = info.ElementSymbol,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center
                    }
                };
                cell.MouseLeftButtonUp += OnCellClick;
                table.Items.Add(cell);
                cells.Add(z, cell);
            }

            Content = table;
            UpdateCells();
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Gets the atomic numbers of the included elements.</summary>
        public ObservableCollection<int> IncludedElements { get; }

        /// <summary>Gets the atomic numbers of the excluded elements.</summary>
        public ObservableCollection<int> ExcludedElements { get; }

        /// <summary>Gets the atomic numbers of the elements neither included nor excluded.</summary>
        public ObservableCollection<int> UnsetElements { get; }

        /// <summary>
        /// Gets or sets whether a click may include several elements (<see cref="SelectionMode.Multiple"/>)
        /// or only one.
        /// </summary>
        public SelectionMode SelectionMode { get; set; }

        /// <summary>
        /// Gets or sets the selected element, 0 for none; it is framed in the highlight colour.
        /// </summary>
        public int SelectedElement
        {
            get
            {
                return selectedElement;
            }

            set
            {
                selectedElement = value;
                UpdateCells();
                RaisePropertyChanged("SelectedElement");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the colours given by <see cref="SetElementColor"/>
        /// are shown in place of the include and exclude colours.
        /// </summary>
        public bool ShowElementColors
        {
            get
            {
                return showElementColors;
            }

            set
            {
                showElementColors = value;
                UpdateCells();
            }
        }

        /// <summary>
        /// Looks up an element's symbol and name.
        /// </summary>
        /// <param name="atomicNumber">The element's atomic number.</param>
        /// <returns>The element.</returns>
        public ElementInfo LookupElementInfo(int atomicNumber)
        {
            return new ElementInfo(atomicNumber);
        }

        /// <summary>
        /// Includes elements.
        /// </summary>
        /// <param name="atomicNumbers">The elements' atomic numbers.</param>
        public void IncludeElements(params int[] atomicNumbers)
        {
            foreach (int z in atomicNumbers)
            {
                Move(z, IncludedElements);
            }
        }

        /// <summary>
        /// Excludes elements.
        /// </summary>
        /// <param name="atomicNumbers">The elements' atomic numbers.</param>
        public void ExcludeElements(params int[] atomicNumbers)
        {
            foreach (int z in atomicNumbers)
            {
                Move(z, ExcludedElements);
            }
        }

        /// <summary>
        /// Makes an element neither included nor excluded.
        /// </summary>
        /// <param name="atomicNumber">The element's atomic number.</param>
        public void Clear(int atomicNumber)
        {
            Move(atomicNumber, UnsetElements);
        }

        /// <summary>
        /// Makes every element neither included nor excluded. The included and excluded lists are
        /// reset, not emptied element by element.
        /// </summary>
        public void ClearAll()
        {
            IncludedElements.Clear();
            ExcludedElements.Clear();
            UnsetElements.Clear();
            foreach (int z in Enumerable.Range(1, LastElement))
            {
                UnsetElements.Add(z);
            }
        }

        /// <summary>
        /// Lets elements be clicked, or greys them out.
        /// </summary>
        /// <param name="enable">Whether the elements can be clicked.</param>
        /// <param name="atomicNumbers">The elements' atomic numbers.</param>
        public void EnableElements(bool enable, params int[] atomicNumbers)
        {
            foreach (int z in atomicNumbers.Where(cells.ContainsKey))
            {
                cells[z].IsEnabled = enable;
                cells[z].Opacity = enable ? 1 : 0.4;
            }
        }

        /// <summary>
        /// Gives an element its own colour, shown while <see cref="ShowElementColors"/> is set;
        /// transparent takes it away.
        /// </summary>
        /// <param name="atomicNumber">The element's atomic number.</param>
        /// <param name="color">The colour.</param>
        public void SetElementColor(int atomicNumber, Color color)
        {
            elementColors[atomicNumber] = color;
            UpdateCells();
        }

        private void Move(int z, ObservableCollection<int> target)
        {
            foreach (var list in new[] { IncludedElements, ExcludedElements, UnsetElements })
            {
                if (list != target)
                {
                    list.Remove(z);
                }
            }

            if (!target.Contains(z))
            {
                target.Add(z);
            }
        }

        private void OnCellClick(object sender, MouseButtonEventArgs e)
        {
            int z = ((PeriodicTableElement)((Border)sender).Tag).AtomicNumber;
            if (IncludedElements.Contains(z))
            {
                ExcludeElements(z);
            }
            else if (ExcludedElements.Contains(z))
            {
                Clear(z);
            }
            else
            {
                if (SelectionMode == SelectionMode.Single)
                {
                    foreach (int other in IncludedElements.ToArray())
                    {
                        Clear(other);
                    }
                }

                IncludeElements(z);
            }

            SelectedElement = z;
        }

        private void UpdateCells()
        {
            foreach (var cell in cells)
            {
                Color color;
                if (!ShowElementColors || !elementColors.TryGetValue(cell.Key, out color) || color.A == 0)
                {
                    color = IncludedElements.Contains(cell.Key) ? PeriodicTableStyle.ElementIncludeBackgroundColor
                        : ExcludedElements.Contains(cell.Key) ? PeriodicTableStyle.ElementExcludeBackgroundColor
                        : PeriodicTableStyle.ElementIdleBackgroundColor;
                }

                cell.Value.Background = new SolidColorBrush(color);
                cell.Value.BorderBrush = new SolidColorBrush(cell.Key == SelectedElement
                    ? PeriodicTableStyle.ElementHighlightColor : PeriodicTableStyle.ElementBorderColor);
                var text = (TextBlock)cell.Value.Child;
                text.Foreground = new SolidColorBrush(PeriodicTableStyle.ElementFontColor);
                text.FontFamily = PeriodicTableStyle.PeriodicTableFontFamily;
                text.FontStyle = PeriodicTableStyle.PeriodicTableFontStyle;
                text.FontSize = PeriodicTableStyle.PeriodicTableFontSize;
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Lays the table's cells out in the rows and columns their elements give.
        /// </summary>
        private sealed class ElementPanel : Panel
        {
            protected override Size MeasureOverride(Size availableSize)
            {
                var cell = CellSize(availableSize);
                foreach (UIElement child in InternalChildren)
                {
                    child.Measure(cell);
                }

                return double.IsInfinity(availableSize.Width) || double.IsInfinity(availableSize.Height)
                    ? new Size(cell.Width * 18, cell.Height * 9) : availableSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                var cell = CellSize(finalSize);
                foreach (UIElement child in InternalChildren)
                {
                    var element = (PeriodicTableElement)((Border)((ContentControl)child).Content).Tag;
                    child.Arrange(new Rect(new Point(element.Column * cell.Width, element.Row * cell.Height), cell));
                }

                return finalSize;
            }

            private static Size CellSize(Size size)
            {
                return new Size(double.IsInfinity(size.Width) ? 30 : size.Width / 18, double.IsInfinity(size.Height) ? 30 : size.Height / 9);
            }
        }
    }
}

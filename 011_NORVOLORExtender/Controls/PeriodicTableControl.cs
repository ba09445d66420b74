using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NORVOLOR.Extender.Controls.Styles;

namespace NORVOLOR.Extender.Controls
{
    /// <summary>
    /// A periodic table of the elements 1 to 103. Each element is unset, included or excluded;
    /// a click selects it and steps it from unset to included to excluded and back. In single
    /// selection mode an element newly included leaves it the only one included. Colours and
    /// fonts come from <see cref="PeriodicTableStyle"/>.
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

            var grid = new Grid();
            for (int i = 0; i < 18; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
            }

            for (int i = 0; i < 10; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = i == 7 ? new GridLength(6) : new GridLength(1, GridUnitType.Star) });
            }

            for (int z = 1; z <= LastElement; z++)
            {
                int row, column;
                GetPosition(z, out row, out column);
                var cell = new Border
                {
                    Margin = new Thickness(1),
                    BorderThickness = new Thickness(1),
                    Tag = z,
                    Child = new TextBlock
                    {
                        Text = LookupElementInfo(z).ElementSymbol,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center
                    }
                };
                cell.MouseLeftButtonUp += OnCellClick;
                Grid.SetRow(cell, row);
                Grid.SetColumn(cell, column);
                grid.Children.Add(cell);
                cells.Add(z, cell);
            }

            Content = grid;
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

        private static void GetPosition(int z, out int row, out int column)
        {
            if (z >= 57 && z <= 71 || z >= 89 && z <= 103)
            {
                row = z < 89 ? 8 : 9;
                column = 2 + z - (z < 89 ? 57 : 89);
                return;
            }

            int[] periodStarts = { 1, 3, 11, 19, 37, 55, 87 };
            int period = periodStarts.Count(s => s <= z) - 1;
            int offset = z - periodStarts[period];
            row = period;
            switch (period)
            {
                case 0:
                    column = z == 1 ? 0 : 17;
                    break;
                case 1:
                case 2:
                    column = offset < 2 ? offset : offset + 10;
                    break;
                case 3:
                case 4:
                    column = offset;
                    break;
                default:
                    column = offset < 2 ? offset : offset - 14;
                    break;
            }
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
            int z = (int)((Border)sender).Tag;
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
    }
}

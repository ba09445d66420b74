// Stand-in for DynamicDataDisplay (not served by any registry): the plotter, which lays out a
// central grid for the graphs with panels for axes and titles, and attaches its children to itself.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Navigation;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// A child of a plotter.
    /// </summary>
    public interface IPlotterElement
    {
        /// <summary>Called when the element is added to a plotter.</summary>
        void OnPlotterAttached(Plotter plotter);

        /// <summary>Called when the element is removed from its plotter.</summary>
        void OnPlotterDetaching(Plotter plotter);

        /// <summary>Gets the plotter the element belongs to.</summary>
        Plotter Plotter { get; }
    }

    /// <summary>
    /// The children of a plotter; adding one attaches it, removing one detaches it.
    /// </summary>
    public class PlotterChildrenCollection : ObservableCollection<IPlotterElement>
    {
        private readonly Plotter plotter;

        internal PlotterChildrenCollection(Plotter plotter)
        {
            this.plotter = plotter;
        }

        /// <inheritdoc />
        protected override void InsertItem(int index, IPlotterElement item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            base.InsertItem(index, item);
            item.OnPlotterAttached(plotter);
        }

        /// <inheritdoc />
        protected override void RemoveItem(int index)
        {
            var item = this[index];
            item.OnPlotterDetaching(plotter);
            base.RemoveItem(index);
        }

        /// <inheritdoc />
        protected override void ClearItems()
        {
            foreach (var item in this.ToList())
            {
                item.OnPlotterDetaching(plotter);
            }
            base.ClearItems();
        }
    }

    /// <summary>
    /// Extensions of the children collection.
    /// </summary>
    public static class PlotterChildrenCollectionExtensions
    {
        /// <summary>Removes every child of type T.</summary>
        public static void RemoveAll<T>(this PlotterChildrenCollection children)
        {
            foreach (var child in children.OfType<T>().Cast<IPlotterElement>().ToList())
            {
                children.Remove(child);
            }
        }
    }

    /// <summary>
    /// A control that hosts plotter elements around a central grid; in XAML its content is its children.
    /// </summary>
    [ContentProperty(nameof(Children))]
    public abstract class Plotter : ContentControl
    {
        /// <summary>Builds the layout: left panel, central grid and bottom panel.</summary>
        protected Plotter()
        {
            var mainGrid = new Grid();
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition());
            mainGrid.RowDefinitions.Add(new RowDefinition());
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            LeftPanel = new StackPanel { Orientation = Orientation.Horizontal };
            BottomPanel = new StackPanel { Orientation = Orientation.Vertical };
            CentralGrid = new Grid { ClipToBounds = true };
            Grid.SetColumn(CentralGrid, 1);
            Grid.SetColumn(BottomPanel, 1);
            Grid.SetRow(BottomPanel, 1);
            mainGrid.Children.Add(LeftPanel);
            mainGrid.Children.Add(CentralGrid);
            mainGrid.Children.Add(BottomPanel);
            Content = mainGrid;
            Focusable = true;
            Children = new PlotterChildrenCollection(this);
        }

        /// <summary>Gets the children.</summary>
        public PlotterChildrenCollection Children { get; }

        /// <summary>Gets the grid the graphs are drawn in.</summary>
        public Grid CentralGrid { get; }

        /// <summary>Gets the panel left of the graphs (vertical axis and title).</summary>
        public StackPanel LeftPanel { get; }

        /// <summary>Gets the panel below the graphs (horizontal axis and title).</summary>
        public StackPanel BottomPanel { get; }
    }

    /// <summary>
    /// A plotter with a two-dimensional viewport.
    /// </summary>
    public class Plotter2D : Plotter
    {
        private DataTransform dataTransform = new IdentityTransform();

        /// <summary>Initializes the plotter and its viewport.</summary>
        public Plotter2D()
        {
            Viewport = new Viewport2D(this);
            UndoProvider = new UndoProvider();
            CentralGrid.SizeChanged += (s, e) => Viewport.Output = new Rect(e.NewSize);
        }

        /// <summary>Gets the viewport.</summary>
        public Viewport2D Viewport { get; }

        /// <summary>Gets the record of changes to undo.</summary>
        public UndoProvider UndoProvider { get; }

        /// <summary>Gets the rules FitToView passes the fitted rectangle through, in order.</summary>
        public ObservableCollection<ViewportRestrictions.ViewportRestriction> FitToViewRestrictions { get; } =
            new ObservableCollection<ViewportRestrictions.ViewportRestriction>();

        /// <summary>Gets or sets the data transform of the viewport.</summary>
        public DataTransform DataTransform
        {
            get => dataTransform;
            set
            {
                var old = dataTransform;
                dataTransform = value ?? new IdentityTransform();
                Viewport.RaisePropertyChanged("Transform", old, dataTransform);
            }
        }

        /// <summary>Gets the current transform.</summary>
        public CoordinateTransform Transform => Viewport.Transform;
    }

    /// <summary>
    /// A plotter with axes, a grid, mouse and keyboard navigation and a context menu.
    /// </summary>
    public class ChartPlotter : Plotter2D
    {
        /// <summary>Adds the default children.</summary>
        public ChartPlotter()
        {
            MainHorizontalAxis = new HorizontalAxis();
            MainVerticalAxis = new VerticalAxis();
            AxisGrid = new AxisGrid();
            MouseNavigation = new MouseNavigation();
            KeyboardNavigation = new KeyboardNavigation();
            DefaultContextMenu = new DefaultContextMenu();
            Children.Add(AxisGrid);
            Children.Add(MainHorizontalAxis);
            Children.Add(MainVerticalAxis);
            Children.Add(MouseNavigation);
            Children.Add(KeyboardNavigation);
            Children.Add(DefaultContextMenu);
            Loaded += (s, e) => OnLoaded();
            Unloaded += (s, e) => OnUnloaded();
        }

        /// <summary>Gets the horizontal axis.</summary>
        public IPlotterElement MainHorizontalAxis { get; }

        /// <summary>Gets the vertical axis.</summary>
        public IPlotterElement MainVerticalAxis { get; }

        /// <summary>Gets the grid of lines at the axes' ticks.</summary>
        public AxisGrid AxisGrid { get; }

        /// <summary>Gets the mouse navigation.</summary>
        public IPlotterElement MouseNavigation { get; }

        /// <summary>Gets the keyboard navigation.</summary>
        public IPlotterElement KeyboardNavigation { get; }

        /// <summary>Gets the default context menu.</summary>
        public IPlotterElement DefaultContextMenu { get; }

        /// <summary>Fits the viewport to the content.</summary>
        public void FitToView() => Viewport.FitToView();

        /// <summary>Children are attached when added, so there is nothing waiting; kept for callers.</summary>
        public void ExecuteWaitingChildrenAdditions()
        {
        }

        /// <summary>Called when the plotter is loaded.</summary>
        protected virtual void OnLoaded()
        {
        }

        /// <summary>Called when the plotter is unloaded.</summary>
        protected virtual void OnUnloaded()
        {
        }
    }

    /// <summary>
    /// Records the old and new values of changes, newest last.
    /// </summary>
    public class UndoProvider
    {
        private readonly Dictionary<(DependencyObject, DependencyProperty), object> oldValues =
            new Dictionary<(DependencyObject, DependencyProperty), object>();

        /// <summary>Gets the recorded changes: target, property, old and new value.</summary>
        public IList<Tuple<DependencyObject, DependencyProperty, object, object>> Changes { get; } =
            new List<Tuple<DependencyObject, DependencyProperty, object, object>>();

        /// <summary>Remembers the value before a change.</summary>
        public void CaptureOldValue(DependencyObject target, DependencyProperty property, object oldValue)
        {
            oldValues[(target, property)] = oldValue;
        }

        /// <summary>Records the change whose old value was captured.</summary>
        public void CaptureNewValue(DependencyObject target, DependencyProperty property, object newValue)
        {
            if (oldValues.TryGetValue((target, property), out var oldValue))
            {
                oldValues.Remove((target, property));
                if (!Equals(oldValue, newValue))
                {
                    Changes.Add(Tuple.Create(target, property, oldValue, newValue));
                }
            }
        }
    }

    /// <summary>
    /// Gives the plotter a context menu with "Fit to view".
    /// </summary>
    public class DefaultContextMenu : IPlotterElement
    {
        /// <inheritdoc />
        public Plotter Plotter { get; private set; }

        /// <inheritdoc />
        public void OnPlotterAttached(Plotter plotter)
        {
            Plotter = plotter;
            var fit = new MenuItem { Header = "Fit to view" };
            fit.Click += (s, e) => (plotter as Plotter2D)?.Viewport.FitToView();
            var menu = new ContextMenu();
            menu.Items.Add(fit);
            plotter.ContextMenu = menu;
        }

        /// <inheritdoc />
        public void OnPlotterDetaching(Plotter plotter)
        {
            plotter.ContextMenu = null;
            Plotter = null;
        }
    }

    /// <summary>
    /// Keyboard navigation: Home fits the view to the content.
    /// </summary>
    public class KeyboardNavigation : IPlotterElement
    {
        /// <inheritdoc />
        public Plotter Plotter { get; private set; }

        /// <inheritdoc />
        public void OnPlotterAttached(Plotter plotter)
        {
            Plotter = plotter;
            plotter.KeyDown += OnKeyDown;
        }

        /// <inheritdoc />
        public void OnPlotterDetaching(Plotter plotter)
        {
            plotter.KeyDown -= OnKeyDown;
            Plotter = null;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Home && Plotter is Plotter2D plotter2D)
            {
                plotter2D.Viewport.FitToView();
                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// Attached settings of a graph's entry in a legend.
    /// </summary>
    public static class Legend
    {
        /// <summary>Whether the element shows in a legend.</summary>
        public static readonly DependencyProperty VisibleInLegendProperty = DependencyProperty.RegisterAttached(
            "VisibleInLegend", typeof(bool), typeof(Legend), new FrameworkPropertyMetadata(true));

        /// <summary>Sets whether the element shows in a legend.</summary>
        public static void SetVisibleInLegend(DependencyObject obj, bool value) => obj.SetValue(VisibleInLegendProperty, value);
    }
}

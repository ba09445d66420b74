// Stand-in for DynamicDataDisplay (not served by any registry): a content control drawn over the
// plotter's graphs that follows the viewport, as the linescan tools call it.
using System.Windows.Controls;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    /// <summary>
    /// Content placed over the graphs of a plotter; it is told when the viewport changes.
    /// </summary>
    public class ContentGraph : ContentControl, IPlotterElement
    {
        /// <inheritdoc />
        public Plotter Plotter => Plotter2D;

        /// <summary>Gets the plotter.</summary>
        public Plotter2D Plotter2D { get; private set; }

        /// <summary>Gets the plotter's viewport.</summary>
        public Viewport2D Viewport => Plotter2D?.Viewport;

        /// <inheritdoc />
        void IPlotterElement.OnPlotterAttached(Plotter plotter)
        {
            Plotter2D = (Plotter2D)plotter;
            plotter.CentralGrid.Children.Add(this);
            Plotter2D.Viewport.PropertyChanged += OnViewportChanged;
            OnPlotterAttached();
        }

        /// <inheritdoc />
        void IPlotterElement.OnPlotterDetaching(Plotter plotter)
        {
            OnPlotterDetaching();
            Plotter2D.Viewport.PropertyChanged -= OnViewportChanged;
            plotter.CentralGrid.Children.Remove(this);
            Plotter2D = null;
        }

        /// <summary>Called once the graph is in the plotter.</summary>
        protected virtual void OnPlotterAttached()
        {
        }

        /// <summary>Called before the graph leaves the plotter.</summary>
        protected virtual void OnPlotterDetaching()
        {
        }

        /// <summary>Called when a property of the viewport changes.</summary>
        protected virtual void OnViewportPropertyChanged(ExtendedPropertyChangedEventArgs e)
        {
        }

        private void OnViewportChanged(object sender, ExtendedPropertyChangedEventArgs e) => OnViewportPropertyChanged(e);
    }
}

// Stand-in for DynamicDataDisplay (not served by any registry): the plotter's viewport, which
// holds the visible data rectangle, the screen rectangle it is drawn in and the content bounds.
using System;
using System.Linq;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// Says whether a pan is in progress.
    /// </summary>
    public enum Viewport2DPanningState
    {
        /// <summary>No pan.</summary>
        None,

        /// <summary>A pan is being applied.</summary>
        Applying
    }

    /// <summary>
    /// A property change of the viewport, with its old and new values.
    /// </summary>
    public class ExtendedPropertyChangedEventArgs : EventArgs
    {
        /// <summary>Initializes the arguments.</summary>
        public ExtendedPropertyChangedEventArgs(string propertyName, object oldValue, object newValue)
        {
            PropertyName = propertyName;
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>Gets the property name.</summary>
        public string PropertyName { get; }

        /// <summary>Gets the old value.</summary>
        public object OldValue { get; }

        /// <summary>Gets the new value.</summary>
        public object NewValue { get; }
    }

    /// <summary>
    /// The visible part of the data space and the screen area that shows it.
    /// </summary>
    public class Viewport2D : DependencyObject
    {
        /// <summary>The visible rectangle, in viewport coordinates; kept inside the domain.</summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(
            nameof(Visible), typeof(DataRect), typeof(Viewport2D),
            new FrameworkPropertyMetadata(new DataRect(0, 0, 1, 1), OnVisiblePropertyChanged, CoerceVisible));

        /// <summary>The bounds of a plotter child's content, used by FitToView.</summary>
        public static readonly DependencyProperty ContentBoundsProperty = DependencyProperty.RegisterAttached(
            "ContentBounds", typeof(DataRect), typeof(Viewport2D), new FrameworkPropertyMetadata(DataRect.Empty));

        private readonly Plotter2D plotter;
        private DataRect domain = DataRect.Empty;
        private Rect output = new Rect(0, 0, 1, 1);

        /// <summary>Initializes the viewport of a plotter.</summary>
        public Viewport2D(Plotter2D plotter)
        {
            this.plotter = plotter;
        }

        /// <summary>Raised when Visible, Output or the transform changes.</summary>
        public event EventHandler<ExtendedPropertyChangedEventArgs> PropertyChanged;

        /// <summary>Gets or sets the visible rectangle.</summary>
        public DataRect Visible
        {
            get => (DataRect)GetValue(VisibleProperty);
            set => SetValue(VisibleProperty, value);
        }

        /// <summary>Gets or sets the rectangle asked for; Visible follows it, kept inside the domain.</summary>
        public DataRect RequestedVisible
        {
            get => Visible;
            set => Visible = value;
        }

        /// <summary>Gets or sets the area Visible may not leave; empty for no limit.</summary>
        public DataRect Domain
        {
            get => domain;
            set
            {
                domain = value;
                CoerceValue(VisibleProperty);
            }
        }

        /// <summary>Gets or sets the screen rectangle the viewport is drawn in.</summary>
        public Rect Output
        {
            get => output;
            set
            {
                if (output == value)
                {
                    return;
                }
                var old = output;
                output = value;
                RaisePropertyChanged(nameof(Output), old, value);
            }
        }

        /// <summary>Gets or sets whether a pan is in progress.</summary>
        public Viewport2DPanningState PanningState { get; set; }

        /// <summary>Gets the transform from data to the screen.</summary>
        public CoordinateTransform Transform =>
            CoordinateTransform.CreateDefault().WithRects(Visible, Output).WithDataTransform(plotter?.DataTransform);

        /// <summary>Sets the content bounds of a plotter child.</summary>
        public static void SetContentBounds(DependencyObject obj, DataRect bounds) => obj.SetValue(ContentBoundsProperty, bounds);

        /// <summary>Gets the content bounds of a plotter child.</summary>
        public static DataRect GetContentBounds(DependencyObject obj) => (DataRect)obj.GetValue(ContentBoundsProperty);

        /// <summary>
        /// Shows the union of the content bounds of the plotter and its children, else the domain.
        /// </summary>
        public void FitToView()
        {
            var bounds = plotter == null
                ? DataRect.Empty
                : plotter.Children.OfType<DependencyObject>().Select(GetContentBounds)
                         .Aggregate(GetContentBounds(plotter), DataRect.Union);
            if (bounds.IsEmpty)
            {
                bounds = domain;
            }
            if (!bounds.IsEmpty)
            {
                // A flat content (one point, or a constant) still gets a visible extent.
                if (bounds.Width == 0)
                {
                    bounds = new DataRect(bounds.XMin - 0.5, bounds.YMin, 1, bounds.Height);
                }
                if (bounds.Height == 0)
                {
                    bounds = new DataRect(bounds.XMin, bounds.YMin - 0.5, bounds.Width, 1);
                }
                if (plotter != null)
                {
                    bounds = plotter.FitToViewRestrictions.Aggregate(bounds, (fitted, restriction) => restriction.Apply(Visible, fitted, this));
                }
                Visible = bounds;
            }
        }

        internal void RaisePropertyChanged(string name, object oldValue, object newValue)
        {
            PropertyChanged?.Invoke(this, new ExtendedPropertyChangedEventArgs(name, oldValue, newValue));
        }

        private static object CoerceVisible(DependencyObject d, object baseValue)
        {
            var viewport = (Viewport2D)d;
            var visible = (DataRect)baseValue;
            // A domain without area (all extents at zero) sets no limit.
            if (viewport.domain.IsEmpty || viewport.domain.Width <= 0 || viewport.domain.Height <= 0 || visible.IsEmpty)
            {
                return visible;
            }
            var inside = Rect.Intersect(visible.ToRect(), viewport.domain.ToRect());
            return inside.IsEmpty ? viewport.domain : (DataRect)inside;
        }

        private static void OnVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Viewport2D)d).RaisePropertyChanged(nameof(Visible), e.OldValue, e.NewValue);
        }
    }
}

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Research.DynamicDataDisplay;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// A band between Value1 and Value2 on a plotter that the user can select, move by dragging
    /// it and resize by dragging its grips, within MinimumValue and MaximumValue. The subclasses
    /// place the band's geometries (horizontal or vertical) and say which mouse coordinate moves it.
    /// </summary>
    [TemplatePart(Name = "PART_MainPath", Type = typeof(Path))]
    [TemplatePart(Name = "PART_HighlightPath", Type = typeof(Path))]
    [TemplatePart(Name = "PART_LowerGripPath", Type = typeof(Path))]
    [TemplatePart(Name = "PART_UpperGripPath", Type = typeof(Path))]
    public abstract class AdjustableRange : Control, IPlotterElement
    {
        /// <summary>One edge of the band.</summary>
        public static readonly DependencyProperty Value1Property = DependencyProperty.Register(
            nameof(Value1), typeof(double), typeof(AdjustableRange),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBandPropertyChanged));

        /// <summary>The other edge of the band.</summary>
        public static readonly DependencyProperty Value2Property = DependencyProperty.Register(
            nameof(Value2), typeof(double), typeof(AdjustableRange),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBandPropertyChanged));

        /// <summary>The smallest value an edge may take.</summary>
        public static readonly DependencyProperty MinimumValueProperty = DependencyProperty.Register(
            nameof(MinimumValue), typeof(double), typeof(AdjustableRange), new FrameworkPropertyMetadata(0.0));

        /// <summary>The largest value an edge may take.</summary>
        public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register(
            nameof(MaximumValue), typeof(double), typeof(AdjustableRange), new FrameworkPropertyMetadata(0.0));

        /// <summary>The fill of the band.</summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            nameof(Fill), typeof(Brush), typeof(AdjustableRange), new FrameworkPropertyMetadata(null));

        /// <summary>Whether the band is selected.</summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            nameof(IsSelected), typeof(bool), typeof(AdjustableRange),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBandPropertyChanged));

        private enum DragMode
        {
            None,
            Move,
            LowerGrip,
            UpperGrip
        }

        private DragMode dragMode;
        private double dragStart;
        private double startValue1;
        private double startValue2;

        static AdjustableRange()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AdjustableRange), new FrameworkPropertyMetadata(typeof(AdjustableRange)));
        }

        /// <summary>Initializes the band.</summary>
        protected AdjustableRange()
        {
            CanInteract = true;
            CanSelect = true;
            DefaultCursor = System.Windows.Input.Cursors.Hand;
        }

        /// <summary>Gets or sets one edge.</summary>
        public double Value1
        {
            get => (double)GetValue(Value1Property);
            set => SetValue(Value1Property, value);
        }

        /// <summary>Gets or sets the other edge.</summary>
        public double Value2
        {
            get => (double)GetValue(Value2Property);
            set => SetValue(Value2Property, value);
        }

        /// <summary>Gets or sets the smallest value an edge may take.</summary>
        public double MinimumValue
        {
            get => (double)GetValue(MinimumValueProperty);
            set => SetValue(MinimumValueProperty, value);
        }

        /// <summary>Gets or sets the largest value an edge may take; the limits apply when it is above the minimum.</summary>
        public double MaximumValue
        {
            get => (double)GetValue(MaximumValueProperty);
            set => SetValue(MaximumValueProperty, value);
        }

        /// <summary>Gets or sets the fill.</summary>
        public Brush Fill
        {
            get => (Brush)GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }

        /// <summary>Gets or sets whether the band is selected.</summary>
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>Gets or sets whether the band can be moved and resized.</summary>
        public bool CanInteract { get; set; }

        /// <summary>Gets or sets whether a click selects the band; the highlight shows only then.</summary>
        public bool CanSelect { get; set; }

        /// <summary>Gets or sets the cursor over the band.</summary>
        public Cursor DefaultCursor { get; set; }

        /// <summary>Gets or sets the cursor over the grips.</summary>
        public Cursor ResizeCursor { get; set; }

        /// <inheritdoc />
        public Plotter Plotter => Plotter2D;

        /// <summary>Gets the plotter.</summary>
        public Plotter2D Plotter2D { get; private set; }

        /// <summary>Gets the band's area.</summary>
        protected RectangleGeometry MainGeometry { get; } = new RectangleGeometry();

        /// <summary>Gets the strip shown while the band is selected.</summary>
        protected RectangleGeometry HighlightGeometry { get; } = new RectangleGeometry();

        /// <summary>Gets the grip of the smaller value.</summary>
        protected RectangleGeometry LowerGripGeometry { get; } = new RectangleGeometry();

        /// <summary>Gets the grip of the larger value.</summary>
        protected RectangleGeometry UpperGripGeometry { get; } = new RectangleGeometry();

        /// <inheritdoc />
        public void OnPlotterAttached(Plotter plotter)
        {
            Plotter2D = (Plotter2D)plotter;
            plotter.CentralGrid.Children.Add(this);
            Plotter2D.Viewport.PropertyChanged += OnViewportPropertyChanged;
            UpdatePathBounds();
        }

        /// <inheritdoc />
        public void OnPlotterDetaching(Plotter plotter)
        {
            Plotter2D.Viewport.PropertyChanged -= OnViewportPropertyChanged;
            plotter.CentralGrid.Children.Remove(this);
            Plotter2D = null;
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            SetPathData("PART_MainPath", MainGeometry);
            SetPathData("PART_HighlightPath", HighlightGeometry);
            SetPathData("PART_LowerGripPath", LowerGripGeometry);
            SetPathData("PART_UpperGripPath", UpperGripGeometry);
            UpdatePathBounds();
        }

        /// <summary>Places the geometries for the current values and viewport.</summary>
        protected abstract void UpdatePathBounds();

        /// <summary>The data coordinate that moves the band, for a point in data coordinates.</summary>
        protected abstract double GetMovementValueFromPoint(Point point);

        /// <inheritdoc />
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (!CanInteract || Plotter2D == null)
            {
                return;
            }
            if (CanSelect)
            {
                IsSelected = true;
            }
            var screen = e.GetPosition(Plotter2D.CentralGrid);
            dragMode = GetDragMode(screen);
            dragStart = GetMovementValueFromPoint(screen.ScreenToData(Plotter2D.Viewport.Transform));
            startValue1 = Value1;
            startValue2 = Value2;
            if (!CaptureMouse())
            {
                dragMode = DragMode.None;
            }
            e.Handled = true;
        }

        /// <inheritdoc />
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (Plotter2D == null)
            {
                return;
            }
            var screen = e.GetPosition(Plotter2D.CentralGrid);
            if (dragMode == DragMode.None)
            {
                Cursor = CanInteract && GetDragMode(screen) != DragMode.Move ? ResizeCursor : DefaultCursor;
                return;
            }
            var delta = GetMovementValueFromPoint(screen.ScreenToData(Plotter2D.Viewport.Transform)) - dragStart;
            var lowerIsValue1 = startValue1 <= startValue2;
            switch (dragMode)
            {
                case DragMode.Move:
                    // The band keeps its width; at a limit it stops rather than shrinks.
                    var lower = Math.Min(startValue1, startValue2);
                    var upper = Math.Max(startValue1, startValue2);
                    if (HasLimits)
                    {
                        delta = Math.Max(MinimumValue - lower, Math.Min(MaximumValue - upper, delta));
                    }
                    Value1 = startValue1 + delta;
                    Value2 = startValue2 + delta;
                    break;
                case DragMode.LowerGrip:
                    SetEdge(lowerIsValue1, Math.Min(startValue1, startValue2) + delta);
                    break;
                case DragMode.UpperGrip:
                    SetEdge(!lowerIsValue1, Math.Max(startValue1, startValue2) + delta);
                    break;
            }
            e.Handled = true;
        }

        /// <inheritdoc />
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (dragMode != DragMode.None)
            {
                dragMode = DragMode.None;
                ReleaseMouseCapture();
                e.Handled = true;
            }
        }

        private bool HasLimits => MaximumValue > MinimumValue;

        private void SetEdge(bool isValue1, double value)
        {
            if (HasLimits)
            {
                value = Math.Max(MinimumValue, Math.Min(MaximumValue, value));
            }
            if (isValue1)
            {
                Value1 = value;
            }
            else
            {
                Value2 = value;
            }
        }

        private DragMode GetDragMode(Point screen)
        {
            if (LowerGripGeometry.Rect.Contains(screen))
            {
                return DragMode.LowerGrip;
            }
            return UpperGripGeometry.Rect.Contains(screen) ? DragMode.UpperGrip : DragMode.Move;
        }

        private void SetPathData(string partName, Geometry geometry)
        {
            if (GetTemplateChild(partName) is Path path)
            {
                path.Data = geometry;
            }
        }

        private void OnViewportPropertyChanged(object sender, ExtendedPropertyChangedEventArgs e) => UpdatePathBounds();

        private static void OnBandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            ((AdjustableRange)d).UpdatePathBounds();
    }
}

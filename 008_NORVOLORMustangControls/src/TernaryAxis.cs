/*
 * Adapts a TernaryAxisControl so one side of a ternary diagram can be hosted as a
 * DynamicDataDisplay axis. On attach, the axis adds itself to the plotter panel for its placement,
 * gives the control the viewport transform and a visible range derived from the visible data
 * rectangle, and subscribes to viewport property changes. Those changes are throttled to 50 ms and
 * observed on the axis's dispatcher. Each change recomputes the visible range and forces a control
 * redraw only when the visible data rectangle differs from the last one seen. Ticks come from the
 * control, whose ScreenTicksChanged is passed on as this axis's ticks-changed notification.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes;
using NORVOLOR.Mustang.ReactiveExtensions;

namespace NORVOLOR.Mustang.Controls
{
    internal class TernaryAxis : GeneralAxis
    {
        private readonly TernaryAxisControl axisControl;
        /// <summary>
        /// Last visible data rectangle seen by UpdateVisibleViewport, used to skip ForceUpdate when
        /// the viewport changes without moving the visible data area.
        /// </summary>
        private Microsoft.Research.DynamicDataDisplay.DataRect prevDataRect;
        /// <summary>
        /// Kept so that re-attaching or detaching disposes the earlier viewport subscription
        /// instead of leaving stacked handlers.
        /// </summary>
        private IDisposable viewportPropertyChangedSubscription;

        public TernaryAxis(TernaryAxisControl axisControl)
        {
            if (axisControl == null)
            {
                throw new ArgumentNullException("axisControl");
            }

            this.axisControl = axisControl;
            // Tick recomputation in the control is surfaced as this axis's own ticks-changed
            // event.
            this.axisControl.ScreenTicksChanged += (s, e) => RaiseTicksChanged();
            Loaded += OnLoaded;
        }

        public override void ForceUpdate()
        {
            using (axisControl.OpenUpdateRegion(true))
            {
                axisControl.UpdateUI();
            }
        }

        public override double[] ScreenTicks
        {
            get { return axisControl.ScreenTicks; }
        }

        public override MinorTickInfo<double>[] MinorScreenTicks
        {
            get
            {
                // No minor ticks are produced, so any caller reading this property gets an
                // exception.
                throw new NotSupportedException();
            }
        }

        public LabelProviderBase<double> LabelProvider
        {
            get
            {
                return axisControl.LabelProvider;
            }
        }

        public ITicksProvider<double> TicksProvider
        {
            get { return axisControl.TicksProvider; }
        }

        protected override void ValidatePlacement(AxisPlacement newPlacement)
        {
            // Only Left, Right and Bottom are supported; CreateRangeFromRect also throws for any
            // other placement.
            if (newPlacement == AxisPlacement.Top)
            {
                throw new InvalidOperationException("No ternary axes should be placed at the 'top' of the diagram.");
            }
        }

        protected override void OnPlotterAttached(Plotter2D plotter)
        {
            // Disposes any earlier subscription first so a repeated attach does not leave two live
            // handlers.
            UnsubscribeViewport();
            // Viewport events are throttled and moved onto the axis's dispatcher, so
            // OnViewportPropertyChanged runs on the UI thread.
            viewportPropertyChangedSubscription =
                Observable
                    .FromEventPattern<ExtendedPropertyChangedEventArgs>(
                        eh => plotter.Viewport.PropertyChanged += eh,
                        eh => plotter.Viewport.PropertyChanged -= eh
                    )
                    .ThrottleResponsive(TimeSpan.FromMilliseconds(50))
                    .ObserveOn(Dispatcher)
                    .Subscribe(ev => OnViewportPropertyChanged(ev.Sender, ev.EventArgs));

            Panel panel = GetPanelByPlacement(Placement);

            if (panel != null)
            {
                panel.Children.Add(this);
            }
            
            using (axisControl.OpenUpdateRegion(true))
            {
                // Initial sync so the control has a transform and visible range before any
                // viewport event arrives.
                UpdateAxisControl(plotter);
            }
        }

        protected override void OnPlotterDetaching(Plotter2D plotter)
        {
            UnsubscribeViewport();

            Panel panel = GetPanelByPlacement(Placement);

            if (panel != null)
            {
                panel.Children.Remove(this);
            }

            // Clears the control's transform so it no longer refers to the detached plotter's
            // viewport.
            axisControl.Transform = null;
        }

        private void UpdateAxisControl(Plotter2D plotter2d)
        {
            axisControl.Transform = plotter2d.Viewport.Transform;
            axisControl.VisibleRange = CreateRangeFromRect(plotter2d.Visible.ViewportToData(plotter2d.Viewport.Transform), axisControl.AxisRange, axisControl.AxisPlacement);
        }

        /// <summary>
        /// Maps the visible data rectangle onto the part of axisRange shown along this side. Each
        /// placement takes two points on the rectangle: for Left, (xMin, yMin) and (mid x, yMax);
        /// for Right, (mid x, yMax) and (xMax, yMin); for Bottom, (xMax, yMin) and (xMin, yMin). It
        /// converts them to ternary coordinates and reads the component for that side as the
        /// fractions zetaMin and zetaMax. For example, with axisRange 0..100, zetaMin 0.2 and
        /// zetaMax 0.8 give the range 20..80.
        /// </summary>
        private static Microsoft.Research.DynamicDataDisplay.Charts.Range<double> CreateRangeFromRect(
            Microsoft.Research.DynamicDataDisplay.DataRect visible, Microsoft.Research.DynamicDataDisplay.Charts.Range<double> axisRange, AxisPlacement axisPlacement)
        {
            Rect visibleKernel = visible.ToRect();

            double zetaMin, zetaMax;
            zetaMin = zetaMax = 0.0;

            var pt0 = default(TernaryPlotPoint);
            var pt1 = default(TernaryPlotPoint);

            var xMin = visibleKernel.X;
            var xMax = visibleKernel.X + visibleKernel.Width;
            var yMin = visibleKernel.Y;
            var yMax = visibleKernel.Y + visibleKernel.Height;

            switch (axisPlacement)
            {
                case AxisPlacement.Left:
                    pt0 = new Point(xMin, yMin).ConvertTernaryPlotPoint();
                    pt1 = new Point(0.5 * (xMin + xMax), yMax).ConvertTernaryPlotPoint();
                    zetaMin = pt0.ComponentA;
                    zetaMax = pt1.ComponentA;
                    break;
                case AxisPlacement.Right:
                    pt0 = new Point(0.5 * (xMin + xMax), yMax).ConvertTernaryPlotPoint();
                    pt1 = new Point(xMax, yMin).ConvertTernaryPlotPoint();
                    zetaMin = pt0.ComponentB;
                    zetaMax = pt1.ComponentB;
                    break;
                case AxisPlacement.Bottom:
                    pt0 = new Point(xMax, yMin).ConvertTernaryPlotPoint();
                    pt1 = new Point(xMin, yMin).ConvertTernaryPlotPoint();
                    zetaMin = pt0.ComponentC;
                    zetaMax = pt1.ComponentC;
                    break;
                default:
                    throw new NotSupportedException("Unexpected axis placement for the ternary diagram.");
            }

            double axisSpan = axisRange.Max - axisRange.Min;
            return
                new Microsoft.Research.DynamicDataDisplay.Charts.Range<double>(
                    axisRange.Min + axisSpan * zetaMin, axisRange.Min + axisSpan * zetaMax);
        }

        private void OnViewportPropertyChanged(object sender, ExtendedPropertyChangedEventArgs args)
        {
            // The sender is cast to Viewport2D, matching the plotter.Viewport source subscribed in
            // OnPlotterAttached.
            UpdateVisibleViewport((Viewport2D)sender);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Syncs with the current viewport once loaded and raises ticks-changed so listeners
            // read the current ticks.
            UpdateVisibleViewport(Plotter.Viewport);
            RaiseTicksChanged();
        }

        private void UpdateVisibleViewport(Viewport2D viewport)
        {
            Microsoft.Research.DynamicDataDisplay.DataRect visible = viewport.Visible;
            var dataRect = visible.ViewportToData(viewport.Transform);

            // Compared before prevDataRect is overwritten, so this reflects movement since the
            // previous call.
            bool changed = dataRect != prevDataRect;
            prevDataRect = dataRect;
            Microsoft.Research.DynamicDataDisplay.Charts.Range<double> visibleRange = CreateRangeFromRect(dataRect, axisControl.AxisRange, axisControl.AxisPlacement);

            // Range and transform are always pushed; only a changed data rectangle triggers
            // ForceUpdate, which opens its own region with true inside this one.
            using (axisControl.OpenUpdateRegion(false))
            {
                axisControl.VisibleRange = visibleRange;
                axisControl.Transform = viewport.Transform;
                if (changed)
                {
                    ForceUpdate();
                }
            }
        }

        private void UnsubscribeViewport()
        {
            if (viewportPropertyChangedSubscription != null)
            {
                viewportPropertyChangedSubscription.Dispose();
                viewportPropertyChangedSubscription = null;
            }
        }
    }
}

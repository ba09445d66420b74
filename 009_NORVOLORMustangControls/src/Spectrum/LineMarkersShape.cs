/*
 * Draws vertical marker lines for one element's X-ray lines, plus any caller-supplied custom
 * markers, over a spectrum viewer's plot area. The element subscribes to the viewer's X and Y axes
 * as a listener, on both viewer changes and Loaded, and leaves them on viewer changes and
 * Unloaded. Each AxisInvalidated call forces a redraw. OnRender maps every marker's energy and
 * relative height through the axes into plot coordinates. The built-in markers come from
 * MarkersCalculator for AtomicNumber.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using NORVOLOR.Mustang.SpectrumAnalysis.Interfaces;
using NORVOLOR.Mustang.SpectrumAnalysis.Utilities;

namespace NORVOLOR.Mustang.Controls.Spectrum
{
    public class LineMarkersShape : FrameworkElement, IRequireSpectrumViewer, IAxisListener
    {
        /// <summary>
        /// Only numbers within XrayDatabase's min–max range produce calculated markers. Outside
        /// that range, only the custom markers are drawn.
        /// </summary>
        public static readonly DependencyProperty AtomicNumberProperty =
            DependencyProperty.Register("AtomicNumber", typeof(int), typeof(LineMarkersShape),
                                        new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The default calculator is a single instance created in the metadata, so every element
        /// that does not set its own shares it.
        /// </summary>
        public static readonly DependencyProperty MarkersCalculatorProperty =
            DependencyProperty.Register("MarkersCalculator", typeof(IXrayLineMarkerCalculator), typeof(LineMarkersShape),
                                        new FrameworkPropertyMetadata(new EdXrayLineMarkerCalculator(), FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty SpectrumViewerProperty =
            DependencyProperty.Register("SpectrumViewer", typeof(ISpectrumViewer), typeof(LineMarkersShape),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnSpectrumViewerChanged));

        public static readonly DependencyProperty CustomMarkersProperty =
            DependencyProperty.Register("CustomMarkers", typeof(IEnumerable<CustomLineMarkers>), typeof(LineMarkersShape),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public int AtomicNumber
        {
            get { return (int)GetValue(AtomicNumberProperty); }
            set { SetValue(AtomicNumberProperty, value); }
        }

        public IXrayLineMarkerCalculator MarkersCalculator
        {
            get { return (IXrayLineMarkerCalculator)GetValue(MarkersCalculatorProperty); }
            set { SetValue(MarkersCalculatorProperty, value); }
        }

        public ISpectrumViewer SpectrumViewer
        {
            get { return (ISpectrumViewer)GetValue(SpectrumViewerProperty); }
            set { SetValue(SpectrumViewerProperty, value); }
        }

        private static void OnSpectrumViewerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LineMarkersShape) d).OnSpectrumViewerChanged(e);
        }

        /// <summary>
        /// Leaving the old axes first ensures that a replaced viewer no longer triggers redraws of
        /// this element.
        /// </summary>
        protected virtual void OnSpectrumViewerChanged(DependencyPropertyChangedEventArgs e)
        {
            // unregister this object from the old axes
            ISpectrumViewer oldViewer = e.OldValue as ISpectrumViewer;
            if (oldViewer != null)
            {
                UnregisterFromAxis(oldViewer.XAxis);
                UnregisterFromAxis(oldViewer.YAxis);
            }

            // register with the new axes
            ISpectrumViewer newViewer = e.NewValue as ISpectrumViewer;
            if (newViewer != null)
            {
                RegisterWithAxis(newViewer.XAxis);
                RegisterWithAxis(newViewer.YAxis);
            }
        }

        /// <summary>
        /// The Contains check makes registration repeatable without duplicates, because both Loaded
        /// and a viewer change can register the same element.
        /// </summary>
        private void RegisterWithAxis(IAxis axis)
        {
            if (axis != null && !axis.RegisteredListeners.Contains(this))
            {
                axis.RegisteredListeners.Add(this);
            }
        }

        private void UnregisterFromAxis(IAxis axis)
        {
            if (axis != null && axis.RegisteredListeners.Contains(this))
            {
                axis.RegisteredListeners.Remove(this);
            }
        }

        public IEnumerable<CustomLineMarkers> CustomMarkers
        {
            get { return (IEnumerable<CustomLineMarkers>)GetValue(CustomMarkersProperty); }
            set { SetValue(CustomMarkersProperty, value); }
        }

        public void AxisInvalidated(IAxis axis)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// The Loaded and Unloaded hooks tie the axis subscriptions to the element being in the
        /// visual tree, so a detached marker stops receiving axis callbacks.
        /// </summary>
        public LineMarkersShape()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Returning a zero size claims no layout space, because drawing uses plot-area coordinates
        /// supplied by the axes rather than this element's own size.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size();
        }

        /// <summary>
        /// Draws nothing without both axes or in the designer. Custom markers are drawn before
        /// calculated ones, so the calculated ones paint on top.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (SpectrumViewer == null || SpectrumViewer.XAxis == null || SpectrumViewer.YAxis == null)
            {
                return;
            }

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            IEnumerable<CustomLineMarkers> customMarkers = CustomMarkers;
            if (customMarkers != null)
            {
                foreach (CustomLineMarkers item in customMarkers)
                {
                    // A custom marker's own brush wins. Otherwise the colour of its line group is
                    // used.
                    Pen pen = new Pen(item.Brush ?? GetBrushForLine(item.Line), 2)
                    {
                        DashCap = item.DashCap,
                        DashStyle = item.DashStyle
                    };
                    RenderLine(drawingContext, item.EnergyPosition_keV, item.RelativeHeight, pen);
                }
            }

            // The narrowing cast feeds both the database range check and GetLineMarkers, which
            // take a short.
            short atomicNumber = (short) AtomicNumber;
            if (atomicNumber < XrayDatabase.MinAtomicNumber() || atomicNumber > XrayDatabase.MaxAtomicNumber() || MarkersCalculator == null)
            {
                return;
            }

            IList<XrayLineMarker> lines = MarkersCalculator.GetLineMarkers(atomicNumber);
            foreach (XrayLineMarker item in lines)
            {
                Pen pen = new Pen(GetBrushForLine(item.LineGroup), 2)
                {
                    DashStyle = GetDashStyleForLine(item)
                };
                RenderLine(drawingContext, item.Energy_keV, item.RelativeHeight, pen);
            }
        }

        /// <summary>
        /// Colour by line family: K in red, L in lime, M in magenta, fluorescence in cyan. Any
        /// other group throws, which aborts the render pass.
        /// </summary>
        private static Brush GetBrushForLine(XrayLineGroup lineGroup)
        {
            switch (lineGroup)
            {
                case XrayLineGroup.KA: 
                case XrayLineGroup.KB:
                case XrayLineGroup.KG:
                    return Brushes.Red;
                case XrayLineGroup.LA:
                case XrayLineGroup.LB:
                case XrayLineGroup.LG:
                case XrayLineGroup.LN:
                case XrayLineGroup.LL:
                    return Brushes.Lime;
                case XrayLineGroup.M:
                case XrayLineGroup.MA:
                case XrayLineGroup.MB:
                case XrayLineGroup.MG:
                    return Brushes.Magenta;
                case XrayLineGroup.Fluorescence:
                    return Brushes.Cyan;
                default:
                    throw new System.InvalidOperationException(string.Format("Line group doesn't have a defined brush: {0}", lineGroup));
            }
        }

        /// <summary>
        /// First-order lines are drawn solid, and every other order is dotted.
        /// </summary>
        private static DashStyle GetDashStyleForLine(XrayLineMarker lineMarker)
        {
            if (lineMarker.Order != 1)
            {
                return DashStyles.Dot;
            }
            else
            {
                return DashStyles.Solid;
            }
        }

        /// <summary>
        /// Draws one vertical line from y value 0 up to yAxis.Maximum × relativeHeight. For
        /// example, if Maximum is 1000 and relativeHeight is 0.5, the line spans the values 0 to
        /// 500. Energies outside the inclusive x-axis range are skipped.
        /// </summary>
        private void RenderLine(DrawingContext drawingContext, double lineEnergy, double relativeHeight, Pen stroke)
        {
            IAxis xAxis = SpectrumViewer.XAxis;
            IAxis yAxis = SpectrumViewer.YAxis;

            // conditions under which we need not calculate or render
            if (lineEnergy < xAxis.Minimum || lineEnergy > xAxis.Maximum)
            {
                return;
            }

            double energyPixelPosition = xAxis.GetPlotAreaCoordinate(lineEnergy);
            double lowerPixelPosition = yAxis.GetPlotAreaCoordinate(0.0);
            double upperPixelPosition = yAxis.GetPlotAreaCoordinate(yAxis.Maximum * relativeHeight);
            drawingContext.DrawLine(stroke, new Point(energyPixelPosition, lowerPixelPosition), new Point(energyPixelPosition, upperPixelPosition));
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ISpectrumViewer viewer = this.SpectrumViewer;
            if (viewer == null)
            {
                return;
            }

            RegisterWithAxis(viewer.XAxis);
            RegisterWithAxis(viewer.YAxis);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ISpectrumViewer viewer = this.SpectrumViewer;
            if (viewer == null)
            {
                return;
            }

            UnregisterFromAxis(viewer.XAxis);
            UnregisterFromAxis(viewer.YAxis);
        }
    }
}

/*
 * Draws a rectangle spanning the full y range of the viewer's plot and a WindowWidth-wide energy
 * window centred on Energy. The element registers itself as a listener on the new viewer's X and Y
 * axes when SpectrumViewer changes, and AxisInvalidated redraws it when an axis changes.
 * Registration is tied only to viewer changes, because this class has no Loaded or Unloaded
 * handling.
 */
using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.Spectrum
{
    public class NormalizationVisual : FrameworkElement, IRequireSpectrumViewer, IAxisListener
    {
        public static readonly DependencyProperty SpectrumViewerProperty =
            DependencyProperty.Register("SpectrumViewer", typeof(ISpectrumViewer), typeof(NormalizationVisual),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnSpectrumViewerChanged));

        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Brush), typeof(NormalizationVisual),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The default is one gray pen of width 1 created in the metadata and shared by every
        /// instance that does not set its own.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Pen), typeof(NormalizationVisual),
                                        new FrameworkPropertyMetadata(new Pen(Brushes.Gray, 1), FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty EnergyProperty =
            DependencyProperty.Register("Energy", typeof(double), typeof(NormalizationVisual),
                                        new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Full width of the window in x-axis units. The default of 0 gives a zero-width rectangle,
        /// which shows only as its stroke.
        /// </summary>
        public static readonly DependencyProperty WindowWidthProperty =
            DependencyProperty.Register("WindowWidth", typeof(double), typeof(NormalizationVisual),
                                        new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public ISpectrumViewer SpectrumViewer
        {
            get { return (ISpectrumViewer)GetValue(SpectrumViewerProperty); }
            set { SetValue(SpectrumViewerProperty, value); }
        }

        private static void OnSpectrumViewerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NormalizationVisual) d).OnSpectrumViewerChanged(e);
        }

        protected virtual void OnSpectrumViewerChanged(DependencyPropertyChangedEventArgs e)
        {
            // unregister this object from the old axes
            ISpectrumViewer oldViewer = e.OldValue as ISpectrumViewer;
            if (oldViewer != null)
            {
                oldViewer.XAxis.RegisteredListeners.Remove(this);
                oldViewer.YAxis.RegisteredListeners.Remove(this);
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
        /// Adds this element without checking whether it is already listed.
        /// </summary>
        private void RegisterWithAxis(IAxis axis)
        {
            if (axis != null)
            {
                axis.RegisteredListeners.Add(this);
            }
        }

        /// <summary>
        /// A null Fill draws only the outline.
        /// </summary>
        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        public Pen Stroke
        {
            get { return (Pen)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public double Energy
        {
            get { return (double)GetValue(EnergyProperty); }
            set { SetValue(EnergyProperty, value); }
        }

        public double WindowWidth
        {
            get { return (double)GetValue(WindowWidthProperty); }
            set { SetValue(WindowWidthProperty, value); }
        }

        public void AxisInvalidated(IAxis axis)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// The window edges are Energy ± WindowWidth/2. For example, Energy 6.4 with WindowWidth
        /// 0.2 maps 6.3 and 6.5 to pixel x positions. The vertical extent runs from yAxis.Minimum
        /// to yAxis.Maximum.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (SpectrumViewer == null)
            {
                return;
            }

            IAxis xAxis = SpectrumViewer.XAxis;
            IAxis yAxis = SpectrumViewer.YAxis;
            if (xAxis == null || yAxis == null)
            {
                return;
            }

            // convert the relevant properties to pixel coordinates
            double energy = this.Energy;
            double energyHalfWidth = this.WindowWidth / 2.0;
            double xAxisMin = xAxis.GetPlotAreaCoordinate(energy - energyHalfWidth);
            double xAxisMax = xAxis.GetPlotAreaCoordinate(energy + energyHalfWidth);
            double yAxisMin = yAxis.GetPlotAreaCoordinate(yAxis.Minimum);
            double yAxisMax = yAxis.GetPlotAreaCoordinate(yAxis.Maximum);

            // Rect built from two corner points takes the smallest rectangle containing both, so
            // it works whichever way the axes map values to pixels.
            drawingContext.DrawRectangle(Fill, Stroke, new Rect(new Point(xAxisMin, yAxisMin), new Point(xAxisMax, yAxisMax)));
        }
    }
}

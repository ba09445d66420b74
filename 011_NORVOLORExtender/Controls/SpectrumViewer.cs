using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NORVOLOR.Extender.Controls.Styles;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Processing;
using NORVOLOR.Extender.Processing.Quant;
using EnergyWindow = NORVOLOR.Extender.Controls.Spectrum.EnergyWindow;
using ScaleType = NORVOLOR.Extender.Spectrum.ScaleType;

namespace NORVOLOR.Extender.Controls
{
    /// <summary>
    /// Draws an ED spectrum over energy, with comparison spectra, energy windows, the X-ray line
    /// markers of an element, the spectrum's peak labels and its quant results. It redraws as the
    /// spectrum's data change. Colours, fonts and axes come from <see cref="SpectrumViewerStyle"/>.
    /// Its context menu switches the counts axis between linear and logarithmic.
    /// </summary>
    public class SpectrumViewer : FrameworkElement
    {
        private const double LeftMargin = 50;
        private const double BottomMargin = 24;
        private const double TopMargin = 8;
        private const double RightMargin = 8;

        private readonly List<KeyValuePair<IEdSpectrum, Color>> comparisonSpectra = new List<KeyValuePair<IEdSpectrum, Color>>();
        private IEdSpectrum spectrum;
        private IEnumerable<EnergyWindow> energyWindowsSource;
        private ISEMQuantStatus quantStatus;
        private ScaleType yAxisType;
        private int markersElement;
        private double maximumEnergy;
        private double maximumCounts = 100;

        /// <summary>
        /// Initializes a new instance of the <see cref="SpectrumViewer"/> class.
        /// </summary>
        public SpectrumViewer()
        {
            var logItem = new MenuItem { Header = "Logarithmic Scale", IsCheckable = true };
            logItem.Click += (s, e) => YAxisType = logItem.IsChecked ? ScaleType.Log : ScaleType.Linear;
            ContextMenu = new ContextMenu();
            ContextMenu.Items.Add(logItem);
            ContextMenu.Opened += (s, e) => logItem.IsChecked = YAxisType == ScaleType.Log;
        }

        /// <summary>
        /// Gets or sets the spectrum drawn; its quant results are dropped.
        /// </summary>
        public IEdSpectrum Spectrum
        {
            get
            {
                return spectrum;
            }

            set
            {
                if (spectrum != null)
                {
                    spectrum.DataChanged -= OnSpectrumChanged;
                    spectrum.PropertyChanged -= OnSpectrumChanged;
                }

                spectrum = value;
                quantStatus = null;
                if (spectrum != null)
                {
                    spectrum.DataChanged += OnSpectrumChanged;
                    spectrum.PropertyChanged += OnSpectrumChanged;
                }

                InvalidateVisual();
            }
        }

        /// <summary>
        /// Gets or sets the energy windows shaded under the spectrum.
        /// </summary>
        public IEnumerable<EnergyWindow> EnergyWindowsSource
        {
            get { return energyWindowsSource; }
            set { energyWindowsSource = value; InvalidateVisual(); }
        }

        /// <summary>
        /// Gets or sets the element whose X-ray lines are marked; 0 marks none.
        /// </summary>
        public int MarkersElement
        {
            get { return markersElement; }
            set { markersElement = value; InvalidateVisual(); }
        }

        /// <summary>
        /// Gets or sets the energy (keV) at the right of the energy axis while it is not scaled
        /// automatically.
        /// </summary>
        public double MaximumEnergy
        {
            get { return maximumEnergy; }
            set { maximumEnergy = value; InvalidateVisual(); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the energy axis spans the spectrum's channels,
        /// rather than ending at <see cref="MaximumEnergy"/>.
        /// </summary>
        public bool IsXAxisAutoScaleEnabled { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether the counts axis follows the highest counts
        /// drawn, rather than keeping its last range.
        /// </summary>
        public bool IsYAxisAutoScaleEnabled { get; set; } = true;

        /// <summary>
        /// Gets or sets how the counts axis is scaled.
        /// </summary>
        public ScaleType YAxisType
        {
            get { return yAxisType; }
            set { yAxisType = value; InvalidateVisual(); }
        }

        /// <summary>
        /// Adds a spectrum drawn as a line in a colour over the spectrum.
        /// </summary>
        /// <param name="comparisonSpectrum">The spectrum.</param>
        /// <param name="color">Its colour.</param>
        public void AddComparisonSpectrum(IEdSpectrum comparisonSpectrum, Color color)
        {
            comparisonSpectra.Add(new KeyValuePair<IEdSpectrum, Color>(comparisonSpectrum, color));
            InvalidateVisual();
        }

        /// <summary>
        /// Removes every comparison spectrum.
        /// </summary>
        public void ClearComparisonSpectra()
        {
            comparisonSpectra.Clear();
            InvalidateVisual();
        }

        /// <summary>
        /// Quantifies the spectrum and shows its results.
        /// </summary>
        /// <param name="settings">The quant settings.</param>
        /// <exception cref="QuantificationException">The spectrum cannot be quantified.</exception>
        public void SEMQuantify(ISEMQuantSettings settings)
        {
            quantStatus = ProcessingFactory.CreateSpectrumProcessing().SEMQuantifySpectrum(Spectrum, settings);
            InvalidateVisual();
        }

        /// <summary>
        /// Draws the viewer, at its size or, before it is laid out, at its Width and Height, into
        /// an image file's bytes.
        /// </summary>
        /// <param name="type">The file format.</param>
        /// <returns>The file's bytes.</returns>
        public byte[] CreateImage(ExportImageType type)
        {
            var size = new Size(ActualWidth > 0 ? ActualWidth : Width, ActualHeight > 0 ? ActualHeight : Height);
            var visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                Draw(dc, size);
            }

            var bitmap = new RenderTargetBitmap((int)size.Width, (int)size.Height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            var encoder = new TiffBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Draws the viewer.
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            Draw(drawingContext, RenderSize);
        }

        private static Brush BrushOf(Color color)
        {
            return new SolidColorBrush(color);
        }

        private static FormattedText Text(string text, double size, Color color)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), size, BrushOf(color));
        }

        private static double[] EnergiesAndCounts(IEdSpectrum edSpectrum, out int[] counts)
        {
            counts = new int[edSpectrum.NumberOfChannels];
            edSpectrum.GetChannelData(counts);
            double width = ((EdSpectrum)edSpectrum).ChannelWidth;
            return Enumerable.Range(0, counts.Length).Select(c => edSpectrum.ZeroChannelValue + (c * width)).ToArray();
        }

        private void OnSpectrumChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke((Action)InvalidateVisual);
        }

        private void Draw(DrawingContext dc, Size size)
        {
            dc.DrawRectangle(BrushOf(SpectrumViewerStyle.SpectrumBackgroundColor), null, new Rect(size));
            var plot = new Rect(LeftMargin, TopMargin, Math.Max(1, size.Width - LeftMargin - RightMargin), Math.Max(1, size.Height - TopMargin - BottomMargin));

            var drawn = new List<KeyValuePair<IEdSpectrum, Color>>();
            if (spectrum != null)
            {
                drawn.Add(new KeyValuePair<IEdSpectrum, Color>(spectrum, SpectrumViewerStyle.SpectrumVisualFillColor));
            }

            drawn.AddRange(comparisonSpectra);
            var data = drawn.Select(d =>
            {
                int[] counts;
                double[] energies = EnergiesAndCounts(d.Key, out counts);
                return new { d.Key, d.Value, energies, counts };
            }).ToList();

            double xMaximum = !IsXAxisAutoScaleEnabled && MaximumEnergy > 0 ? MaximumEnergy
                : data.Count > 0 ? data[0].energies.Last() : 20;
            if (IsYAxisAutoScaleEnabled)
            {
                maximumCounts = Math.Max(1, data.SelectMany(d => d.counts.Where((c, i) => d.energies[i] <= xMaximum && d.energies[i] > 0.1)).DefaultIfEmpty(0).Max());
            }

            Func<double, double> scale = c => YAxisType == ScaleType.Log ? Math.Log10(Math.Max(0, c) + 1) : c;
            Func<double, double> x = e => plot.Left + (plot.Width * e / xMaximum);
            Func<double, double> y = c => plot.Bottom - (plot.Height * Math.Min(1, scale(c) / scale(maximumCounts)));

            foreach (var window in EnergyWindowsSource ?? Enumerable.Empty<EnergyWindow>())
            {
                var color = window.Color;
                color.A = 80;
                dc.DrawRectangle(BrushOf(color), null, new Rect(new Point(x(window.LowerEnergy), plot.Top), new Point(x(window.UpperEnergy), plot.Bottom)));
            }

            dc.PushClip(new RectangleGeometry(plot));
            for (int d = 0; d < data.Count; d++)
            {
                var geometry = new StreamGeometry();
                using (StreamGeometryContext g = geometry.Open())
                {
                    bool fill = d == 0 && spectrum != null;
                    g.BeginFigure(new Point(x(data[d].energies[0]), fill ? plot.Bottom : y(data[d].counts[0])), fill, false);
                    for (int i = 0; i < data[d].counts.Length; i++)
                    {
                        g.LineTo(new Point(x(data[d].energies[i]), y(data[d].counts[i])), true, false);
                    }

                    if (fill)
                    {
                        g.LineTo(new Point(x(data[d].energies.Last()), plot.Bottom), true, false);
                    }
                }

                dc.DrawGeometry(d == 0 && spectrum != null ? BrushOf(data[d].Value) : null, new Pen(BrushOf(data[d].Value), 1), geometry);
            }

            if (MarkersElement > 0)
            {
                foreach (var line in "KLM".SelectMany(series => ElementProperties.GetLines(MarkersElement, series)))
                {
                    double top = plot.Bottom - (plot.Height * 0.8 * line.Weight);
                    dc.DrawLine(new Pen(Brushes.Red, 1), new Point(x(line.Energy), plot.Bottom), new Point(x(line.Energy), top));
                    dc.DrawText(Text(ElementProperties.GetElementSymbol(MarkersElement) + " " + line.Name, 10, Colors.Red), new Point(x(line.Energy) + 2, top));
                }
            }

            var edSpectrum = spectrum as EdSpectrum;
            if (edSpectrum != null && data.Count > 0)
            {
                foreach (var label in edSpectrum.PeakLabels)
                {
                    bool identified = spectrum.IdentifiedElements.Contains(label.AtomicNumber);
                    var text = Text(label.Text, SpectrumViewerStyle.AxisFontSize, identified ? SpectrumViewerStyle.SpectrumPeakLabelTextColor : SpectrumViewerStyle.AlternatePeakLabelTextColor);
                    int channel = Math.Max(0, Math.Min(data[0].counts.Length - 1, (int)Math.Round((label.Energy - spectrum.ZeroChannelValue) / edSpectrum.ChannelWidth)));
                    var box = new Rect(x(label.Energy) - (text.Width / 2) - 2, Math.Max(plot.Top, y(data[0].counts[channel]) - text.Height - 6), text.Width + 4, text.Height + 2);
                    dc.DrawRectangle(BrushOf(identified ? SpectrumViewerStyle.SpectrumPeakLabelBackgroundColor : SpectrumViewerStyle.AlternatePeakLabelBackground),
                        new Pen(BrushOf(SpectrumViewerStyle.SpectrumPeakLabelBorderColor), 1), box);
                    dc.DrawText(text, new Point(box.Left + 2, box.Top + 1));
                }
            }

            dc.Pop();
            DrawAxes(dc, plot, xMaximum);

            if (spectrum != null)
            {
                dc.DrawText(Text(spectrum.Label ?? string.Empty, 12, SpectrumViewerStyle.SpectrumLabelTextColor), new Point(plot.Left + 4, plot.Top + 2));
            }

            if (quantStatus != null && SpectrumViewerStyle.ShowQuantResults)
            {
                var lines = quantStatus.Results.Where(r => r.IsQuantLine).Select(r => string.Format(CultureInfo.CurrentCulture, "{0} {1:F2}",
                    SpectrumViewerStyle.QuantResultsFormat == QuantResultFormat.Name ? ElementProperties.GetElementName(r.AtomicNumber) : ElementProperties.GetElementSymbol(r.AtomicNumber),
                    SpectrumViewerStyle.QuantResultsCategory == QuantResultCategory.AtomicPercent ? r.AtomicPercent : r.WeightPercent));
                var text = Text(string.Join(Environment.NewLine, lines), 12, SpectrumViewerStyle.SpectrumLabelTextColor);
                var box = new Rect(plot.Right - text.Width - 12, plot.Top + 4, text.Width + 8, text.Height + 4);
                dc.PushOpacity(SpectrumViewerStyle.QuantResultsBackgroundOpacity);
                dc.DrawRectangle(BrushOf(SpectrumViewerStyle.QuantResultsBackgroundColor), null, box);
                dc.Pop();
                dc.DrawText(text, new Point(box.Left + 4, box.Top + 2));
            }
        }

        private void DrawAxes(DrawingContext dc, Rect plot, double xMaximum)
        {
            var pen = new Pen(BrushOf(SpectrumViewerStyle.AxisColor), SpectrumViewerStyle.AxisLineThickness);
            if (SpectrumViewerStyle.IsAxisLineVisible)
            {
                dc.DrawLine(pen, plot.BottomLeft, plot.BottomRight);
                dc.DrawLine(pen, plot.BottomLeft, plot.TopLeft);
            }

            Thickness margin = SpectrumViewerStyle.AxisLabelMargin;
            for (int tenth = 0; tenth <= xMaximum * 10; tenth++)
            {
                double tick = tenth % 10 == 0 ? SpectrumViewerStyle.AxisMajorTickLength
                    : tenth % 5 == 0 ? SpectrumViewerStyle.AxisMinorTickLength : SpectrumViewerStyle.AxisSubMinorTickLength;
                double px = plot.Left + (plot.Width * tenth / 10 / xMaximum);
                dc.DrawLine(pen, new Point(px, plot.Bottom), new Point(px, plot.Bottom + tick));
                if (tenth % 10 == 0)
                {
                    var label = Text((tenth / 10).ToString(CultureInfo.CurrentCulture), SpectrumViewerStyle.AxisFontSize, SpectrumViewerStyle.AxisTextColor);
                    dc.DrawText(label, new Point(px - (label.Width / 2), plot.Bottom + tick + margin.Top));
                }
            }

            var top = Text(maximumCounts.ToString("0", CultureInfo.CurrentCulture), SpectrumViewerStyle.AxisFontSize, SpectrumViewerStyle.AxisTextColor);
            dc.DrawText(top, new Point(plot.Left - top.Width - margin.Right, plot.Top));
            var unit = Text("keV", SpectrumViewerStyle.AxisFontSize, SpectrumViewerStyle.AxisTextColor);
            dc.DrawText(unit, new Point(plot.Right - unit.Width, plot.Bottom - unit.Height - margin.Bottom));
        }
    }
}

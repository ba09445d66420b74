using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using NORVOLOR.Extender.Controls.Styles;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Processing;
using NORVOLOR.Extender.Processing.Quant;
using NORVOLOR.Mustang.Controls.Spectrum;
using EnergyWindow = NORVOLOR.Extender.Controls.Spectrum.EnergyWindow;
using SpectrumView = NORVOLOR.Mustang.Controls.SpectrumView;
using MustangScaleType = NORVOLOR.Mustang.Controls.Spectrum.ScaleType;
using MustangSpectrumViewer = NORVOLOR.Mustang.Controls.Spectrum.SpectrumViewer;
using ScaleType = NORVOLOR.Extender.Spectrum.ScaleType;

namespace NORVOLOR.Extender.Controls
{
    /// <summary>
    /// The spectrum display of NORVOLOR.Controls showing Extender spectra: the spectrum with its
    /// peak labels, comparison spectra in their colours, energy windows, the X-ray line markers
    /// of an element and the spectrum's quant results. Colours and fonts come from
    /// <see cref="SpectrumViewerStyle"/> whenever a spectrum is shown. Its context menu switches
    /// the counts axis between linear and logarithmic.
    /// </summary>
    public class SpectrumViewer : MustangSpectrumViewer
    {
        private readonly LineMarkersShape lineMarkers = new LineMarkersShape();
        private readonly TextBlock quantResults = new TextBlock { HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(4), Padding = new Thickness(4) };
        private EdSpectrumViewData spectrumData;
        private IEnumerable<EnergyWindow> energyWindowsSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="SpectrumViewer"/> class.
        /// </summary>
        public SpectrumViewer()
        {
            Annotations.Add(lineMarkers);
            Annotations.Add(quantResults);
            var logItem = new MenuItem { Header = "Logarithmic Scale", IsCheckable = true };
            logItem.Click += (s, e) => YAxisType = logItem.IsChecked ? ScaleType.Log : ScaleType.Linear;
            ContextMenu = new ContextMenu();
            ContextMenu.Items.Add(logItem);
            ContextMenu.Opened += (s, e) => logItem.IsChecked = YAxisType == ScaleType.Log;
            ApplyStyle();
        }

        /// <summary>
        /// Gets or sets the spectrum shown; its quant results are dropped.
        /// </summary>
        public new IEdSpectrum Spectrum
        {
            get
            {
                return spectrumData?.Spectrum;
            }

            set
            {
                spectrumData?.Detach();
                spectrumData = value == null ? null : new EdSpectrumViewData(value, Dispatcher);
                base.Spectrum = spectrumData == null ? null : new SpectrumView { SpectrumData = spectrumData };
                quantResults.Visibility = Visibility.Collapsed;
                ApplyStyle();
            }
        }

        /// <summary>
        /// Gets or sets the energy windows shaded under the spectrum.
        /// </summary>
        public IEnumerable<EnergyWindow> EnergyWindowsSource
        {
            get
            {
                return energyWindowsSource;
            }

            set
            {
                energyWindowsSource = value;
                EnergyWindows.Clear();
                foreach (var window in value ?? Enumerable.Empty<EnergyWindow>())
                {
                    EnergyWindows.Add(window.Window);
                }
            }
        }

        /// <summary>
        /// Gets or sets the element whose X-ray lines are marked; 0 marks none.
        /// </summary>
        public int MarkersElement
        {
            get { return lineMarkers.AtomicNumber; }
            set { lineMarkers.AtomicNumber = value; }
        }

        /// <summary>
        /// Gets or sets the energy (keV) at the right of the energy axis while it is not scaled
        /// automatically.
        /// </summary>
        public double MaximumEnergy
        {
            get { return XAxis.Maximum; }
            set { XAxis.Maximum = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the energy axis follows the spectrum.
        /// </summary>
        public bool IsXAxisAutoScaleEnabled
        {
            get { return XAxis.IsAutoScaleEnabled; }
            set { XAxis.IsAutoScaleEnabled = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the counts axis follows the spectrum.
        /// </summary>
        public bool IsYAxisAutoScaleEnabled
        {
            get { return YAxis.IsAutoScaleEnabled; }
            set { YAxis.IsAutoScaleEnabled = value; }
        }

        /// <summary>
        /// Gets or sets how the counts axis is scaled.
        /// </summary>
        public ScaleType YAxisType
        {
            get { return YAxis.ScaleType == MustangScaleType.Logarithmic ? ScaleType.Log : ScaleType.Linear; }
            set { YAxis.ScaleType = value == ScaleType.Log ? MustangScaleType.Logarithmic : MustangScaleType.Linear; }
        }

        /// <summary>
        /// Adds a spectrum drawn as a line in a colour over the spectrum.
        /// </summary>
        /// <param name="comparisonSpectrum">The spectrum.</param>
        /// <param name="color">Its colour.</param>
        public void AddComparisonSpectrum(IEdSpectrum comparisonSpectrum, Color color)
        {
            var style = new Style(typeof(SpectrumVisual));
            style.Setters.Add(new Setter(SpectrumVisual.StrokeProperty, new Pen(new SolidColorBrush(color), 1)));
            ComparisonSpectra.Add(new SpectrumView { SpectrumData = new EdSpectrumViewData(comparisonSpectrum, Dispatcher), Style = style });
        }

        /// <summary>
        /// Removes every comparison spectrum.
        /// </summary>
        public void ClearComparisonSpectra()
        {
            foreach (var view in ComparisonSpectra)
            {
                ((EdSpectrumViewData)view.SpectrumData).Detach();
            }

            ComparisonSpectra.Clear();
        }

        /// <summary>
        /// Quantifies the spectrum and shows its results, as <see cref="SpectrumViewerStyle"/> says.
        /// </summary>
        /// <param name="settings">The quant settings.</param>
        /// <exception cref="QuantificationException">The spectrum cannot be quantified.</exception>
        public void SEMQuantify(ISEMQuantSettings settings)
        {
            ISEMQuantStatus status = ProcessingFactory.CreateSpectrumProcessing().SEMQuantifySpectrum(Spectrum, settings);
            quantResults.Text = string.Join(Environment.NewLine, status.Results.Where(r => r.IsQuantLine).Select(r => string.Format(CultureInfo.CurrentCulture, "{0} {1:F2}",
                SpectrumViewerStyle.QuantResultsFormat == QuantResultFormat.Name ? ElementProperties.GetElementName(r.AtomicNumber) : ElementProperties.GetElementSymbol(r.AtomicNumber),
                SpectrumViewerStyle.QuantResultsCategory == QuantResultCategory.AtomicPercent ? r.AtomicPercent : r.WeightPercent)));
            ApplyStyle();
            quantResults.Visibility = SpectrumViewerStyle.ShowQuantResults ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Draws the viewer, at its size or, before it is laid out, at its Width and Height, into
        /// an image file's bytes. The spectrum's points, computed in the background and handed
        /// back through the viewer's dispatcher, are waited for first.
        /// </summary>
        /// <param name="type">The file format.</param>
        /// <returns>The file's bytes.</returns>
        public byte[] CreateImage(ExportImageType type)
        {
            if (Spectrum != null && SpectrumVisual.Points.Count == 0)
            {
                var frame = new DispatcherFrame();
                PropertyChangedEventHandler arrived = (s, e) => frame.Continue &= e.PropertyName != nameof(SpectrumVisual.Points);
                SpectrumVisual.PropertyChanged += arrived;
                Dispatcher.PushFrame(frame);
                SpectrumVisual.PropertyChanged -= arrived;
            }

            var size = new Size(ActualWidth > 0 ? ActualWidth : Width, ActualHeight > 0 ? ActualHeight : Height);
            if (ActualWidth <= 0)
            {
                Measure(size);
                Arrange(new Rect(size));
                UpdateLayout();
            }

            var bitmap = new RenderTargetBitmap((int)size.Width, (int)size.Height, 96, 96, PixelFormats.Pbgra32);
            var visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawRectangle(new VisualBrush(this) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Top }, null, new Rect(size));
            }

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
        /// Draws the background under the display.
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Background, null, new Rect(RenderSize));
        }

        private void ApplyStyle()
        {
            Background = new SolidColorBrush(SpectrumViewerStyle.SpectrumBackgroundColor);
            SpectrumVisual.Fill = new SolidColorBrush(SpectrumViewerStyle.SpectrumVisualFillColor);
            foreach (var axis in new[] { XAxis, YAxis }.OfType<Axis>())
            {
                axis.Foreground = new SolidColorBrush(SpectrumViewerStyle.AxisTextColor);
                axis.FontSize = SpectrumViewerStyle.AxisFontSize;
                axis.IsLineVisible = SpectrumViewerStyle.IsAxisLineVisible;
                axis.LineBrush = new SolidColorBrush(SpectrumViewerStyle.AxisColor);
                axis.LineThickness = SpectrumViewerStyle.AxisLineThickness;
                axis.MajorTickLength = SpectrumViewerStyle.AxisMajorTickLength;
                axis.MinorTickLength = SpectrumViewerStyle.AxisMinorTickLength;
                axis.SubMinorTickLength = SpectrumViewerStyle.AxisSubMinorTickLength;
                axis.LabelMargin = SpectrumViewerStyle.AxisLabelMargin;
            }

            // The peak labels: a label that is not on the spectrum (a comparison spectrum's) in
            // the alternate colours.
            var chrome = CreateLabelStyle(typeof(SpectrumLabelChrome), SpectrumLabelChrome.BackgroundProperty, "Child.IsFromMainSpectrum",
                SpectrumViewerStyle.SpectrumPeakLabelBackgroundColor, SpectrumViewerStyle.AlternatePeakLabelBackground);
            chrome.Setters.Add(new Setter(SpectrumLabelChrome.BorderBrushProperty, new SolidColorBrush(SpectrumViewerStyle.SpectrumPeakLabelBorderColor)));
            chrome.Setters.Add(new Setter(SpectrumLabelChrome.BorderThicknessProperty, 1.0));
            Resources[typeof(SpectrumLabelChrome)] = chrome;
            Resources[typeof(SpectrumLabelView)] = CreateLabelStyle(typeof(SpectrumLabelView), ForegroundProperty, "IsFromMainSpectrum",
                SpectrumViewerStyle.SpectrumPeakLabelTextColor, SpectrumViewerStyle.AlternatePeakLabelTextColor);

            var background = SpectrumViewerStyle.QuantResultsBackgroundColor;
            background.A = (byte)(255 * SpectrumViewerStyle.QuantResultsBackgroundOpacity);
            quantResults.Background = new SolidColorBrush(background);
            quantResults.Foreground = new SolidColorBrush(SpectrumViewerStyle.SpectrumLabelTextColor);
        }

        private static Style CreateLabelStyle(Type type, DependencyProperty property, string isFromMainSpectrumPath, Color color, Color alternateColor)
        {
            var style = new Style(type);
            style.Setters.Add(new Setter(property, new SolidColorBrush(color)));
            var alternate = new DataTrigger { Binding = new Binding(isFromMainSpectrumPath) { RelativeSource = RelativeSource.Self }, Value = false };
            alternate.Setters.Add(new Setter(property, new SolidColorBrush(alternateColor)));
            style.Triggers.Add(alternate);
            return style;
        }
    }
}

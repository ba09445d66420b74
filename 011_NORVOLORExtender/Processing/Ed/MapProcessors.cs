using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NORVOLOR.Extender.Data;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Data.Image;
using NORVOLOR.Extender.Data.Region;

namespace NORVOLOR.Extender.Processing.Ed
{
    /// <summary>
    /// Measures the identified elements in each pixel of ED data, on a thread of its own: by the
    /// counts in a window of one FWHM either side of each element's main line, or by a filtered
    /// least squares fit of the elements' line series.
    /// </summary>
    internal abstract class PixelProcessor : IDisposable
    {
        private readonly bool isFls;
        private Thread thread;
        private volatile bool cancel;

        protected PixelProcessor(bool isFls)
        {
            this.isFls = isFls;
        }

        /// <summary>Raised as processing goes on.</summary>
        public event EventHandler<ProcessingProgressEventArgs> ProgressChanged;

        /// <summary>
        /// Cancels processing and waits for it to end.
        /// </summary>
        public void CancelProcessing()
        {
            cancel = true;
            Thread running = thread;
            if (running != null && running != Thread.CurrentThread)
            {
                running.Join();
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            CancelProcessing();
        }

        /// <summary>
        /// Gets the series measured: each identified element's main series in the spectrum's range.
        /// </summary>
        /// <exception cref="InvalidOperationException">No element is identified.</exception>
        protected static List<IReadOnlyList<XrayLine>> Series(EdSpectrum scale, IEnumerable<int> elements)
        {
            double maximumEnergy = SpectrumAnalysis.MaximumEnergy(scale);
            var series = elements
                .Where(z => ElementProperties.GetQuantSeries(z, maximumEnergy) != null)
                .Select(z => ElementProperties.GetLines(z, ElementProperties.GetQuantSeries(z, maximumEnergy).Value))
                .ToList();
            if (series.Count == 0)
            {
                throw new InvalidOperationException("No element with a line in the spectrum is identified: identify elements first.");
            }

            return series;
        }

        /// <summary>
        /// Gets a label such as "Fe Ka".
        /// </summary>
        protected static string Label(IReadOnlyList<XrayLine> series)
        {
            return ElementProperties.GetElementSymbol(series[0].AtomicNumber) + " " + series[0].Name;
        }

        /// <summary>
        /// Measures every pixel of the chords on the processing's thread.
        /// </summary>
        /// <param name="map">The data.</param>
        /// <param name="scale">A spectrum giving the energy scale.</param>
        /// <param name="series">The series measured.</param>
        /// <param name="chords">The pixels, one progress step per chord.</param>
        /// <param name="store">Takes each pixel's counts per live second of each series.</param>
        /// <param name="done">Run when every pixel is measured, before the last progress.</param>
        protected void Start(EdMap map, EdSpectrum scale, List<IReadOnlyList<XrayLine>> series, ChordList chords, Action<PixelSpectrum, double[]> store, Action done)
        {
            Func<double[], double[]> measure = Measure(scale, series);
            var rows = chords.ToList();
            int step = Math.Max(1, rows.Count / 10);
            cancel = false;
            thread = new Thread(() =>
            {
                try
                {
                    for (int i = 0; i < rows.Count && !cancel; i++)
                    {
                        foreach (PixelSpectrum pixel in map.GetCorrectedPixelSpectra(new ChordList(new[] { rows[i] }, chords.PixelSize)))
                        {
                            var counts = new int[pixel.NumberOfChannels];
                            pixel.CopyTo(0, counts, 0, counts.Length);
                            double[] values = measure(counts.Select(c => (double)c).ToArray());
                            store(pixel, values.Select(v => pixel.LiveTime > 0 ? v / pixel.LiveTime : 0).ToArray());
                        }

                        if ((i + 1) % step == 0 || i + 1 == rows.Count)
                        {
                            Report(ProcessingProgressState.InProgress, 100.0 * (i + 1) / rows.Count);
                        }
                    }

                    done?.Invoke();
                    Report(cancel ? ProcessingProgressState.Cancelled : ProcessingProgressState.Completed, 100);
                }
                catch (ObjectDisposedException)
                {
                    Report(ProcessingProgressState.Cancelled, 0);
                }
            })
            { IsBackground = true, Name = GetType().Name };
            thread.Start();
        }

        private void Report(ProcessingProgressState state, double percent)
        {
            ProgressChanged?.Invoke(this, new ProcessingProgressEventArgs(state, percent));
        }

        private Func<double[], double[]> Measure(EdSpectrum scale, List<IReadOnlyList<XrayLine>> series)
        {
            if (isFls)
            {
                var fit = new LineFit(scale, series);
                return counts => fit.Fit(counts).Counts.Select(c => Math.Max(0, c)).ToArray();
            }

            var windows = series.Select(s =>
            {
                double fwhm = SpectrumAnalysis.Fwhm(s[0].Energy);
                int low = Math.Max(0, (int)Math.Round(SpectrumAnalysis.Channel(scale, s[0].Energy - fwhm)));
                int high = Math.Min(scale.NumberOfChannels - 1, (int)Math.Round(SpectrumAnalysis.Channel(scale, s[0].Energy + fwhm)));
                return Tuple.Create(low, high);
            }).ToList();
            return counts => windows.Select(w => Enumerable.Range(w.Item1, w.Item2 - w.Item1 + 1).Sum(c => counts[c])).ToArray();
        }
    }

    /// <summary>
    /// Makes element images from an ED map.
    /// </summary>
    internal sealed class EdMapProcessor : PixelProcessor, IEdMapWindowIntegralProcessor, IEdMapFLSProcessor
    {
        public EdMapProcessor(bool isFls)
            : base(isFls)
        {
        }

        /// <inheritdoc />
        public IReadOnlyList<IEdMapImage> StartProcessing(IEdMapAcquisitionData data, IEdMapProcessingSettings settings)
        {
            var map = (EdMap)data.EdMap;
            EdSpectrum scale = SpectrumAnalysis.Require(data.EdSpectrum);
            var series = Series(scale, map.IdentifiedElements);
            var images = series.Select(s => new EdMapImage(Label(s), map.Width, map.Height, map.PixelSize)).ToList();
            Start(map, scale, series, ((IChordListRegion)map.Region).ChordList, (pixel, values) =>
            {
                for (int i = 0; i < images.Count; i++)
                {
                    images[i].SetValue(pixel.X, pixel.Y, (float)values[i]);
                }
            }, null);
            return images;
        }
    }

    /// <summary>
    /// Makes element profiles from a linescan.
    /// </summary>
    internal sealed class EdLineProcessor : PixelProcessor, IEdLineWindowIntegralProcessor, IEdLineFLSProcessor
    {
        public EdLineProcessor(bool isFls)
            : base(isFls)
        {
        }

        /// <inheritdoc />
        public event EventHandler<LineProcessingInitialisingEventArgs> ProcessingInitialising;

        /// <inheritdoc />
        public event EventHandler<LineProcessingCompleteEventArgs> ProcessingComplete;

        /// <inheritdoc />
        public IReadOnlyList<IEdLinescan> StartProcessing(IEdLinescanAcquisitionData data, IEdMapProcessingSettings settings)
        {
            var line = (EdLine)data.EdLine;
            EdSpectrum scale = SpectrumAnalysis.Require(data.EdSpectrum);
            var series = Series(scale, line.Map.IdentifiedElements);
            var profiles = series.Select(s => new EdLinescan(Label(s), line.Map.Width, line.DwellSeconds * 1e6)).ToList();
            ProcessingInitialising?.Invoke(this, new LineProcessingInitialisingEventArgs());
            Start(line.Map, scale, series, ((IChordListRegion)line.Map.Region).ChordList, (pixel, values) =>
            {
                for (int i = 0; i < profiles.Count; i++)
                {
                    profiles[i].Values[pixel.X] = (float)values[i];
                }
            }, () => ProcessingComplete?.Invoke(this, new LineProcessingCompleteEventArgs()));
            return profiles;
        }

        private sealed class EdLinescan : IEdLinescan
        {
            public EdLinescan(string label, int points, double dwellMicroseconds)
            {
                Label = label;
                Values = new float[points];
                DwellTimePerPixelMicroseconds = dwellMicroseconds;
            }

            public string Label { get; }

            public double DwellTimePerPixelMicroseconds { get; }

            public float[] Values { get; }

            public float[] GetDataValues()
            {
                return (float[])Values.Clone();
            }
        }
    }

    /// <summary>
    /// The settings of map and line processing, which have none to set.
    /// </summary>
    internal sealed class EdMapProcessingSettings : IEdMapWindowIntegralSettings, IEdMapFLSSettings
    {
    }
}

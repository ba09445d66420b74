using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Mustang.Collections;
using NORVOLOR.Mustang.Data.Ed;
using NORVOLOR.Mustang.Data.Ed.Spectrum;
using NORVOLOR.Mustang.SpectrumAnalysis.Interfaces;

namespace NORVOLOR.Extender.Controls
{
    /// <summary>
    /// An Extender spectrum as the spectrum display of NORVOLOR.Controls reads it: its energy
    /// scale, counts and live time, and its peak labels, kept as the spectrum's change.
    /// </summary>
    internal sealed class EdSpectrumViewData : ISpectrumViewData
    {
        private readonly EdSpectrum spectrum;
        private readonly LockingObservableCollection<IPeakLabel> peakLabels;

        /// <summary>
        /// Initializes a new instance of the <see cref="EdSpectrumViewData"/> class.
        /// </summary>
        /// <param name="spectrum">A spectrum of this API.</param>
        /// <param name="dispatcher">The dispatcher of the viewer showing it.</param>
        public EdSpectrumViewData(IEdSpectrum spectrum, Dispatcher dispatcher)
        {
            this.spectrum = (EdSpectrum)spectrum;
            peakLabels = new LockingObservableCollection<IPeakLabel>(dispatcher);
            this.spectrum.DataChanged += OnDataChanged;
            this.spectrum.PropertyChanged += OnPropertyChanged;
            UpdatePeakLabels();
        }

        /// <inheritdoc />
        public event EventHandler DataChanged;

        /// <summary>Gets the spectrum shown.</summary>
        public IEdSpectrum Spectrum
        {
            get { return spectrum; }
        }

        /// <inheritdoc />
        public ILockingList<IPeakLabel> PeakLabels
        {
            get { return peakLabels; }
        }

        /// <inheritdoc />
        public double StartChannelValue
        {
            get { return spectrum.ZeroChannelValue; }
        }

        /// <inheritdoc />
        public double ChannelWidth
        {
            get { return spectrum.ChannelWidth; }
        }

        /// <inheritdoc />
        public int NumberOfChannels
        {
            get { return spectrum.NumberOfChannels; }
        }

        /// <inheritdoc />
        public double LiveTime
        {
            get { return spectrum.LiveTimeSeconds; }
        }

        /// <inheritdoc />
        public void GetChannelData(double[] output)
        {
            var counts = new int[spectrum.NumberOfChannels];
            spectrum.GetChannelData(counts);
            for (int i = 0; i < counts.Length && i < output.Length; i++)
            {
                output[i] = counts[i];
            }
        }

        /// <summary>
        /// Stops following the spectrum.
        /// </summary>
        public void Detach()
        {
            spectrum.DataChanged -= OnDataChanged;
            spectrum.PropertyChanged -= OnPropertyChanged;
        }

        private void OnDataChanged(object sender, EventArgs e)
        {
            DataChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PeakLabels")
            {
                UpdatePeakLabels();
            }
        }

        private void UpdatePeakLabels()
        {
            peakLabels.Clear();
            foreach (var label in spectrum.PeakLabels)
            {
                XrayLineCode code;
                Enum.TryParse(label.Line, out code);
                peakLabels.Add(new PeakLabel { AtomicNumber = label.AtomicNumber, LineCode = code, Energy = label.Energy });
            }
        }
    }
}

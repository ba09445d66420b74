using System;
using System.ComponentModel;
using NORVOLOR.Mustang.Collections;
using NORVOLOR.Mustang.Data.Ed.Spectrum;

namespace NORVOLOR.Mustang.Data.Ed
{
    /// <summary>
    /// An energy-dispersive X-ray spectrum with the detector's resolution figures, which set how
    /// widely the spectrum is smoothed at each energy.
    /// </summary>
    public abstract class EdXrayBase : ISpectrumViewData, INotifyPropertyChanged
    {
        private double? strobeFWHM;
        private double? dispersionConstant;

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Gets or sets the width (FWHM) of the zero-energy strobe peak, in eV; null when unknown.</summary>
        public double? StrobeFWHM
        {
            get => strobeFWHM;
            set
            {
                strobeFWHM = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StrobeFWHM)));
            }
        }

        /// <summary>Gets or sets the detector's dispersion constant, by which peaks widen with energy; null when unknown.</summary>
        public double? DispersionConstant
        {
            get => dispersionConstant;
            set
            {
                dispersionConstant = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DispersionConstant)));
            }
        }

        /// <inheritdoc />
        public abstract double StartChannelValue { get; }

        /// <inheritdoc />
        public abstract double ChannelWidth { get; }

        /// <inheritdoc />
        public abstract int NumberOfChannels { get; }

        /// <inheritdoc />
        public abstract double LiveTime { get; }

        /// <inheritdoc />
        public abstract ILockingList<IPeakLabel> PeakLabels { get; }

        /// <inheritdoc />
        public abstract event EventHandler DataChanged;

        /// <inheritdoc />
        public abstract void GetChannelData(double[] output);
    }
}

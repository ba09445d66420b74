using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Processing;

namespace NORVOLOR.Extender.Data.Ed
{
    /// <summary>
    /// An ED spectrum, filled by an acquisition or loaded from a file.
    /// </summary>
    internal sealed class EdSpectrum : IEdSpectrum
    {
        private readonly object syncLock = new object();
        private readonly SortedSet<int> identifiedElements = new SortedSet<int>();
        private int[] channels;
        private double realTime;
        private double liveTime;
        private IReadOnlyList<PeakLabel> peakLabels = new PeakLabel[0];

        public EdSpectrum(int numberOfChannels, double zeroChannelValue, double channelWidth)
        {
            channels = new int[numberOfChannels];
            NumberOfChannels = numberOfChannels;
            ZeroChannelValue = zeroChannelValue;
            ChannelWidth = channelWidth;
        }

        /// <inheritdoc />
        public event EventHandler DataChanged;

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <inheritdoc />
        public Guid Id { get; } = Guid.NewGuid();

        /// <inheritdoc />
        public string Label { get; set; } = string.Empty;

        /// <inheritdoc />
        public int NumberOfChannels { get; }

        /// <inheritdoc />
        public double RealTimeSeconds
        {
            get { lock (syncLock) { return realTime; } }
        }

        /// <inheritdoc />
        public double LiveTimeSeconds
        {
            get { lock (syncLock) { return liveTime; } }
        }

        /// <inheritdoc />
        public double ZeroChannelValue { get; }

        /// <summary>
        /// Gets the width of a channel in keV.
        /// </summary>
        public double ChannelWidth { get; }

        /// <summary>
        /// Gets or sets a value indicating whether an acquisition is still filling the spectrum.
        /// </summary>
        public bool IsAcquiring { get; set; }

        /// <summary>
        /// Gets the peak labels that <see cref="Processing.Ed.IEdSpectrumProcessing.UpdatePeakLabels"/> set last.
        /// </summary>
        public IReadOnlyList<PeakLabel> PeakLabels
        {
            get
            {
                return peakLabels;
            }

            set
            {
                peakLabels = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PeakLabels)));
            }
        }

        /// <inheritdoc />
        public IEnumerable<int> IdentifiedElements
        {
            get { lock (syncLock) { return identifiedElements.ToList(); } }
        }

        /// <inheritdoc />
        public void GetChannelData(int[] data)
        {
            if (data.Length < NumberOfChannels)
            {
                throw new ArgumentException("The array is smaller than the spectrum.", nameof(data));
            }

            lock (syncLock)
            {
                if (channels == null)
                {
                    throw new ObjectDisposedException(nameof(EdSpectrum));
                }

                Array.Copy(channels, data, NumberOfChannels);
            }
        }

        /// <summary>
        /// Gets a copy of the counts.
        /// </summary>
        public int[] GetChannelData()
        {
            var data = new int[NumberOfChannels];
            GetChannelData(data);
            return data;
        }

        /// <inheritdoc />
        public void SetIdentifiedElement(int atomicNumber, bool isIdentified)
        {
            if (atomicNumber < 1 || atomicNumber > ElementProperties.MaximumAtomicNumber)
            {
                throw new ArgumentOutOfRangeException(nameof(atomicNumber), atomicNumber, "No such element.");
            }

            lock (syncLock)
            {
                if (isIdentified)
                {
                    identifiedElements.Add(atomicNumber);
                }
                else
                {
                    identifiedElements.Remove(atomicNumber);
                }
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IdentifiedElements)));
        }

        /// <summary>
        /// Replaces the identified elements.
        /// </summary>
        public void SetIdentifiedElements(IEnumerable<int> atomicNumbers)
        {
            lock (syncLock)
            {
                identifiedElements.Clear();
                identifiedElements.UnionWith(atomicNumbers);
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IdentifiedElements)));
        }

        /// <inheritdoc />
        public byte[] Save()
        {
            return DataFormat.SaveSpectrum(this);
        }

        /// <summary>
        /// Adds the events counted over a while.
        /// </summary>
        /// <param name="events">The events' channel numbers.</param>
        /// <param name="realSeconds">The time counted.</param>
        /// <param name="liveSeconds">The part of it the devices were live.</param>
        public void Add(IEnumerable<short> events, double realSeconds, double liveSeconds)
        {
            lock (syncLock)
            {
                if (channels == null)
                {
                    return;
                }

                EdHardware.Bin(events, channels);
                realTime += realSeconds;
                liveTime += liveSeconds;
            }

            OnDataChanged();
        }

        /// <summary>
        /// Sets the counts and times, as a file holds them.
        /// </summary>
        public void SetData(int[] counts, double realSeconds, double liveSeconds)
        {
            lock (syncLock)
            {
                Array.Copy(counts, channels, NumberOfChannels);
                realTime = realSeconds;
                liveTime = liveSeconds;
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            lock (syncLock)
            {
                channels = null;
            }
        }

        /// <summary>
        /// Raises the events of added counts on a pool thread, so that a handler that waits for
        /// a user interface busy stopping the acquisition cannot hold the acquisition up.
        /// </summary>
        private void OnDataChanged()
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RealTimeSeconds)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LiveTimeSeconds)));
                DataChanged?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}

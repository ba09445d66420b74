using System;
using System.Collections.Generic;
using NORVOLOR.Extender.Acquisition.Ed;

namespace NORVOLOR.Extender.Data.Ed
{
    /// <summary>
    /// An ED spectrum filled by an acquisition.
    /// </summary>
    internal sealed class EdSpectrum : IEdSpectrum
    {
        private readonly object syncLock = new object();
        private int[] channels;
        private double realTime;
        private double liveTime;

        public EdSpectrum(int numberOfChannels, double zeroChannelValue)
        {
            channels = new int[numberOfChannels];
            NumberOfChannels = numberOfChannels;
            ZeroChannelValue = zeroChannelValue;
        }

        /// <inheritdoc />
        public Guid Id { get; } = Guid.NewGuid();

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
        /// Adds the events counted over a while.
        /// </summary>
        /// <param name="events">The events' channel numbers.</param>
        /// <param name="realSeconds">The time counted.</param>
        /// <param name="liveSeconds">The part of it the devices were live.</param>
        public void Add(IEnumerable<short> events, double realSeconds, double liveSeconds)
        {
            lock (syncLock)
            {
                if (channels != null)
                {
                    EdHardware.Bin(events, channels);
                    realTime += realSeconds;
                    liveTime += liveSeconds;
                }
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
    }
}

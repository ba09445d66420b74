using System;

namespace NORVOLOR.Extender.Data
{
    /// <summary>
    /// The spectrum of one map pixel, with its live and real time.
    /// </summary>
    public sealed class PixelSpectrum : IDisposable
    {
        private int[] channels;

        internal PixelSpectrum(int x, int y, int[] channels, double liveTime, double realTime, double zeroChannelValue)
        {
            X = x;
            Y = y;
            this.channels = channels;
            NumberOfChannels = channels.Length;
            LiveTime = liveTime;
            RealTime = realTime;
            ZeroChannelValue = zeroChannelValue;
        }

        /// <summary>Gets the pixel's X coordinate.</summary>
        public int X { get; }

        /// <summary>Gets the pixel's line.</summary>
        public int Y { get; }

        /// <summary>Gets the number of channels.</summary>
        public int NumberOfChannels { get; }

        /// <summary>Gets the live time in seconds.</summary>
        public double LiveTime { get; }

        /// <summary>Gets the real time in seconds.</summary>
        public double RealTime { get; }

        /// <summary>Gets the energy of channel 0 in keV.</summary>
        public double ZeroChannelValue { get; }

        /// <summary>
        /// Copies channel counts into an array.
        /// </summary>
        /// <param name="sourceIndex">The first channel copied.</param>
        /// <param name="destination">The array to fill.</param>
        /// <param name="destinationIndex">Where the first channel goes.</param>
        /// <param name="length">The number of channels copied.</param>
        /// <exception cref="ObjectDisposedException">The spectrum has been disposed.</exception>
        public void CopyTo(int sourceIndex, int[] destination, int destinationIndex, int length)
        {
            if (channels == null)
            {
                throw new ObjectDisposedException(nameof(PixelSpectrum));
            }

            Array.Copy(channels, sourceIndex, destination, destinationIndex, length);
        }

        /// <summary>
        /// Releases the channel counts.
        /// </summary>
        public void Dispose()
        {
            channels = null;
        }
    }
}

using System;

namespace NORVOLOR.Extender.Data.Ed
{
    /// <summary>
    /// An ED spectrum: counts per energy channel, with its live and real time.
    /// </summary>
    public interface IEdSpectrum : IDisposable
    {
        /// <summary>Gets the spectrum's id.</summary>
        Guid Id { get; }

        /// <summary>Gets the number of channels.</summary>
        int NumberOfChannels { get; }

        /// <summary>Gets the real time in seconds.</summary>
        double RealTimeSeconds { get; }

        /// <summary>Gets the live time in seconds.</summary>
        double LiveTimeSeconds { get; }

        /// <summary>Gets the energy of channel 0 in keV.</summary>
        double ZeroChannelValue { get; }

        /// <summary>
        /// Copies the counts of every channel into an array.
        /// </summary>
        /// <param name="data">An array of at least <see cref="NumberOfChannels"/> elements.</param>
        void GetChannelData(int[] data);
    }
}

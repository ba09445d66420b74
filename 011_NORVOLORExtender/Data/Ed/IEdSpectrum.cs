using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace NORVOLOR.Extender.Data.Ed
{
    /// <summary>
    /// An ED spectrum: counts per energy channel, with its live and real time. Property changes
    /// (the times) and <see cref="DataChanged"/> are raised, on pool threads, as an acquisition
    /// fills it.
    /// </summary>
    public interface IEdSpectrum : IDisposable, INotifyPropertyChanged
    {
        /// <summary>Raised when counts have been added.</summary>
        event EventHandler DataChanged;

        /// <summary>Gets the spectrum's id.</summary>
        Guid Id { get; }

        /// <summary>Gets or sets the spectrum's label.</summary>
        string Label { get; set; }

        /// <summary>Gets the number of channels.</summary>
        int NumberOfChannels { get; }

        /// <summary>Gets the real time in seconds.</summary>
        double RealTimeSeconds { get; }

        /// <summary>Gets the live time in seconds.</summary>
        double LiveTimeSeconds { get; }

        /// <summary>Gets the energy of channel 0 in keV.</summary>
        double ZeroChannelValue { get; }

        /// <summary>Gets the elements identified in the spectrum, by atomic number.</summary>
        IEnumerable<int> IdentifiedElements { get; }

        /// <summary>
        /// Copies the counts of every channel into an array.
        /// </summary>
        /// <param name="data">An array of at least <see cref="NumberOfChannels"/> elements.</param>
        void GetChannelData(int[] data);

        /// <summary>
        /// Marks an element as identified in the spectrum, or not.
        /// </summary>
        /// <param name="atomicNumber">The element.</param>
        /// <param name="isIdentified">Whether it is identified.</param>
        void SetIdentifiedElement(int atomicNumber, bool isIdentified);

        /// <summary>
        /// Saves the spectrum in the ED spectrum format that <see cref="DataFactory.LoadEdSpectrum"/> reads.
        /// </summary>
        /// <returns>The file's bytes.</returns>
        byte[] Save();
    }
}

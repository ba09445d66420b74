using System;
using NORVOLOR.Mustang.Collections;
using NORVOLOR.Mustang.Data.Ed.Spectrum;

namespace NORVOLOR.Mustang.Data.Ed
{
    /// <summary>
    /// What every spectrum shown in a viewer has.
    /// </summary>
    public interface ICommonSpectrumViewData
    {
        /// <summary>Raised when the counts change.</summary>
        event EventHandler DataChanged;

        /// <summary>Gets the labels of the identified peaks, or null.</summary>
        ILockingList<IPeakLabel> PeakLabels { get; }
    }

    /// <summary>
    /// A spectrum's counts by channel and its energy scale.
    /// </summary>
    public interface ISpectrumViewData : ICommonSpectrumViewData
    {
        /// <summary>Gets the energy at the start of the first channel, in eV.</summary>
        double StartChannelValue { get; }

        /// <summary>Gets the width of a channel, in eV.</summary>
        double ChannelWidth { get; }

        /// <summary>Gets the number of channels.</summary>
        int NumberOfChannels { get; }

        /// <summary>Gets the live time of the acquisition, in seconds.</summary>
        double LiveTime { get; }

        /// <summary>Copies the counts of the channels into an array.</summary>
        void GetChannelData(double[] output);
    }
}

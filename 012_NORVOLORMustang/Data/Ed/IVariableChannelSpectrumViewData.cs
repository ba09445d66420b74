using System.Collections.Generic;
using System.Windows;

namespace NORVOLOR.Mustang.Data.Ed
{
    /// <summary>
    /// A spectrum whose channels differ in width and live time, such as a WDS scan: each channel
    /// is a point of energy (keV) and counts.
    /// </summary>
    public interface IVariableChannelSpectrumViewData : ICommonSpectrumViewData
    {
        /// <summary>Gets the number of channels.</summary>
        int NumberOfChannels { get; }

        /// <summary>Copies the channels, as (energy in keV, counts), into an array.</summary>
        void GetChannelData(Point[] output);

        /// <summary>Copies the widths of the channels from a start channel on, in keV, into an array.</summary>
        void GetChannelWidthPerChannel_keV(double[] output, int startIndex = 0);

        /// <summary>Copies the live times of the channels from a start channel on, in seconds, into an array.</summary>
        void GetLiveTimesPerChannel_s(double[] output, int startIndex = 0);
    }

    /// <summary>
    /// Several variable-channel spectra shown as one, such as the passes of a WDS scan.
    /// </summary>
    public interface IMultiVariableChannelSpectrumViewData : ICommonSpectrumViewData
    {
        /// <summary>Gets the spectra as they are now.</summary>
        IEnumerable<IVariableChannelSpectrumViewData> SpectraViewDataSnapShot { get; }
    }
}

using System;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Data.Ed.Spectrum
{
    /// <summary>
    /// A spectrum whose channels are shown summed in bins of a size set in software.
    /// </summary>
    public interface IBinSizeProvider
    {
        /// <summary>Raised with the new size when the bin size changes.</summary>
        event EventHandler<EventArgs<short>> BinSizeChanged;

        /// <summary>Gets the number of channels a bin sums.</summary>
        short SoftwareBinSize { get; }
    }
}

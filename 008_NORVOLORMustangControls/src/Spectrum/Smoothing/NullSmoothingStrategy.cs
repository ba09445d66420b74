using System;
using NORVOLOR.Mustang.Data.Ed;

namespace NORVOLOR.Mustang.Controls.Spectrum.Smoothing
{
    /// <summary>
    /// No smoothing: the counts as they are.
    /// </summary>
    public sealed class NullSmoothingStrategy : ISmoothingStrategy
    {
        private NullSmoothingStrategy()
        {
        }

        /// <summary>Gets the one instance.</summary>
        public static NullSmoothingStrategy Instance { get; } = new NullSmoothingStrategy();

        /// <inheritdoc />
        public event EventHandler UpdateRequired
        {
            add { }
            remove { }
        }

        /// <inheritdoc />
        public void GetSmoothedData(ISpectrumViewData spectrum, double[] output)
        {
            spectrum.GetChannelData(output);
        }
    }
}

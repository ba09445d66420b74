using System.Globalization;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Data.Ed;

namespace NORVOLOR.Extender.WPF.Testharness
{
    /// <summary>
    /// A spectrum acquisition in the main window's queue; its text is what the queue shows.
    /// </summary>
    public class AcquisitionItem
    {
        private readonly IEdSpectrum spectrum;
        private readonly EdAcquireMode mode;
        private readonly double acquisitionTimeMilliseconds;

        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionItem"/> class.
        /// </summary>
        /// <param name="spectrum">The spectrum being acquired.</param>
        /// <param name="mode">The acquisition mode.</param>
        /// <param name="acquisitionTimeMilliseconds">The acquisition time in milliseconds.</param>
        public AcquisitionItem(IEdSpectrum spectrum, EdAcquireMode mode, double acquisitionTimeMilliseconds)
        {
            this.spectrum = spectrum;
            this.mode = mode;
            this.acquisitionTimeMilliseconds = acquisitionTimeMilliseconds;
        }

        /// <summary>
        /// Gets the queue's text: the spectrum's label, the mode and the time, e.g.
        /// "Spectrum 1 (09:30:00) RealTime 10000 ms".
        /// </summary>
        /// <returns>The text.</returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0} {1} {2} ms", spectrum.Label, mode, acquisitionTimeMilliseconds);
        }
    }
}

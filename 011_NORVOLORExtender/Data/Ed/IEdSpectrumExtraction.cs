using System.Collections.Generic;

namespace NORVOLOR.Extender.Data.Ed
{
    /// <summary>
    /// Spatial ED data from which pixel spectra can be taken.
    /// </summary>
    public interface IEdSpectrumExtraction
    {
        /// <summary>
        /// Gets the spectra of the chords' pixels, in chord order: each the sum of every
        /// segment's events, with the segments' mean live and real time.
        /// </summary>
        /// <param name="chords">The pixels.</param>
        /// <returns>One spectrum per pixel.</returns>
        IEnumerable<PixelSpectrum> GetCorrectedPixelSpectra(ChordList chords);
    }
}

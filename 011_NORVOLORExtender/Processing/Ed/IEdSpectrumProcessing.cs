using System.Collections.Generic;
using System.Drawing;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Processing.Quant;

namespace NORVOLOR.Extender.Processing.Ed
{
    /// <summary>
    /// Processing of ED spectra: element identification, peak labels and parameters, a picture of
    /// the spectrum, and quantification.
    /// </summary>
    public interface IEdSpectrumProcessing
    {
        /// <summary>
        /// Identifies the elements whose X-ray lines explain the spectrum's peaks, and sets them
        /// as the spectrum's identified elements: from the most significant peak down, a peak
        /// that no line (or escape peak) of an element found so far explains is given to the
        /// element whose main line (of its highest series up to 10 keV) lies closest, within
        /// half a peak width; known elements are always found, excluded ones never.
        /// </summary>
        /// <param name="spectrum">A spectrum of this API.</param>
        /// <param name="settings">The known and excluded elements.</param>
        /// <returns>The identified elements, by atomic number.</returns>
        /// <exception cref="System.ArgumentNullException">No spectrum.</exception>
        IReadOnlyCollection<int> IdentifyElements(IEdSpectrum spectrum, IAutoIdSettings settings);

        /// <summary>
        /// Sets the spectrum's peak labels: the lines of the elements found at its peaks.
        /// </summary>
        /// <param name="spectrum">A spectrum of this API.</param>
        /// <param name="identifiedElements">The elements labelled; null for the spectrum's identified elements.</param>
        /// <param name="format">Which lines are labelled.</param>
        /// <exception cref="System.ArgumentNullException">No spectrum.</exception>
        void UpdatePeakLabels(IEdSpectrum spectrum, IEnumerable<int> identifiedElements = null, PeakLabelFormat format = PeakLabelFormat.Discovered);

        /// <summary>
        /// Measures the centre and width of an element's main line in the spectrum.
        /// </summary>
        /// <param name="spectrum">A spectrum of this API.</param>
        /// <param name="atomicNumber">The element.</param>
        /// <returns>The peak's parameters.</returns>
        /// <exception cref="System.InvalidOperationException">The element has no line with counts in the spectrum.</exception>
        IPeakParameters CalculatePeakParameters(IEdSpectrum spectrum, int atomicNumber);

        /// <summary>
        /// Draws the spectrum: counts against energy, scaled to the highest count.
        /// </summary>
        /// <param name="spectrum">A spectrum of this API.</param>
        /// <param name="width">The picture's width in pixels.</param>
        /// <param name="height">The picture's height in pixels.</param>
        /// <returns>The picture.</returns>
        /// <exception cref="System.ArgumentException">The size is not positive.</exception>
        Bitmap CreateBitmap(IEdSpectrum spectrum, short width, short height);

        /// <summary>
        /// Quantifies the spectrum.
        /// </summary>
        /// <param name="spectrum">A spectrum of this API.</param>
        /// <param name="settings">The quantification's settings.</param>
        /// <returns>The results.</returns>
        /// <exception cref="System.ArgumentNullException">No spectrum.</exception>
        /// <exception cref="QuantificationException">The spectrum cannot be quantified with these settings.</exception>
        ISEMQuantStatus SEMQuantifySpectrum(IEdSpectrum spectrum, ISEMQuantSettings settings);
    }
}

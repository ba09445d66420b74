using System;

namespace NORVOLOR.Extender.Processing
{
    /// <summary>
    /// Which peak labels a spectrum gets.
    /// </summary>
    public enum PeakLabelFormat
    {
        /// <summary>The lines of the identified elements at which a peak is found.</summary>
        Discovered
    }

    /// <summary>
    /// The position and width of an element's peak.
    /// </summary>
    public interface IPeakParameters
    {
        /// <summary>Gets the peak's centre in keV.</summary>
        double Centre { get; }

        /// <summary>Gets the peak's full width at half maximum in eV.</summary>
        double FWHM { get; }
    }

    /// <summary>
    /// Thrown when a spectrum cannot be quantified.
    /// </summary>
    [Serializable]
    public class QuantificationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QuantificationException"/> class.
        /// </summary>
        /// <param name="message">Why the spectrum cannot be quantified.</param>
        public QuantificationException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// A label at an identified element's line in a spectrum.
    /// </summary>
    internal sealed class PeakLabel
    {
        public PeakLabel(int atomicNumber, string line, double energy)
        {
            AtomicNumber = atomicNumber;
            Line = line;
            Energy = energy;
        }

        /// <summary>Gets the element.</summary>
        public int AtomicNumber { get; }

        /// <summary>Gets the line's name, such as "Ka".</summary>
        public string Line { get; }

        /// <summary>Gets the line's energy in keV.</summary>
        public double Energy { get; }

        /// <summary>Gets the label's text, such as "Fe Ka".</summary>
        public string Text
        {
            get { return ElementProperties.GetElementSymbol(AtomicNumber) + " " + Line; }
        }
    }

    /// <summary>
    /// Peak parameters.
    /// </summary>
    internal sealed class PeakParameters : IPeakParameters
    {
        public PeakParameters(double centre, double fwhm)
        {
            Centre = centre;
            FWHM = fwhm;
        }

        /// <inheritdoc />
        public double Centre { get; }

        /// <inheritdoc />
        public double FWHM { get; }
    }
}

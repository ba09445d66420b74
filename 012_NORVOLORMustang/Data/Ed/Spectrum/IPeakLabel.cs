using NORVOLOR.Mustang.SpectrumAnalysis.Interfaces;

namespace NORVOLOR.Mustang.Data.Ed.Spectrum
{
    /// <summary>
    /// The label of an identified peak, as a spectrum viewer shows it.
    /// </summary>
    public interface IPeakLabel
    {
        /// <summary>Gets the atomic number of the element.</summary>
        int AtomicNumber { get; }

        /// <summary>Gets the line.</summary>
        XrayLineCode LineCode { get; }

        /// <summary>Gets the order of the reflection (1 for energy-dispersive peaks).</summary>
        int Order { get; }

        /// <summary>Gets the peak's area, in counts.</summary>
        double PeakArea { get; }

        /// <summary>Gets the energy of the line, in keV.</summary>
        double Energy { get; }

        /// <summary>Gets whether the label belongs to a WDS scan.</summary>
        bool IsWdsScanLabel { get; }
    }
}

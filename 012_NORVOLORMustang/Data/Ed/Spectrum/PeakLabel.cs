using NORVOLOR.Mustang.SpectrumAnalysis.Interfaces;

namespace NORVOLOR.Mustang.Data.Ed.Spectrum
{
    /// <summary>
    /// The label of an identified peak: the element and line it belongs to and its area.
    /// </summary>
    public class PeakLabel : IPeakLabel
    {
        /// <summary>Gets or sets the atomic number of the element.</summary>
        public int AtomicNumber { get; set; }

        /// <summary>Gets or sets the line.</summary>
        public XrayLineCode LineCode { get; set; }

        /// <summary>Gets or sets the order of the reflection (1 for energy-dispersive peaks).</summary>
        public int Order { get; set; }

        /// <summary>Gets or sets the peak's area, in counts.</summary>
        public double PeakArea { get; set; }

        /// <summary>Gets or sets the energy of the line, in keV.</summary>
        public double Energy { get; set; }

        /// <summary>Gets or sets whether the label belongs to a WDS scan.</summary>
        public bool IsWdsScanLabel { get; set; }
    }
}

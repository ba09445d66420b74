using System.Windows.Media;

namespace NORVOLOR.Extender.Controls.Spectrum
{
    /// <summary>
    /// An energy range a <see cref="SpectrumViewer"/> shades in a colour.
    /// </summary>
    public sealed class EnergyWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnergyWindow"/> class.
        /// </summary>
        /// <param name="lowerEnergy">The lower limit in keV.</param>
        /// <param name="upperEnergy">The upper limit in keV.</param>
        /// <param name="color">The colour to shade the range in.</param>
        public EnergyWindow(double lowerEnergy, double upperEnergy, Color color)
        {
            LowerEnergy = lowerEnergy;
            UpperEnergy = upperEnergy;
            Color = color;
        }

        /// <summary>Gets the lower limit in keV.</summary>
        public double LowerEnergy { get; }

        /// <summary>Gets the upper limit in keV.</summary>
        public double UpperEnergy { get; }

        /// <summary>Gets the colour to shade the range in.</summary>
        public Color Color { get; }
    }
}

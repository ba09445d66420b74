using System.Windows.Media;

namespace NORVOLOR.Extender.Controls.Spectrum
{
    /// <summary>
    /// An energy range a <see cref="SpectrumViewer"/> shades in a colour: the energy window of
    /// the spectrum display of NORVOLOR.Controls.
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
            Window = new Mustang.Controls.Spectrum.EnergyWindow(lowerEnergy, upperEnergy, color);
        }

        /// <summary>Gets the lower limit in keV.</summary>
        public double LowerEnergy
        {
            get { return Window.LowerEnergy; }
        }

        /// <summary>Gets the upper limit in keV.</summary>
        public double UpperEnergy
        {
            get { return Window.UpperEnergy; }
        }

        /// <summary>Gets the colour to shade the range in.</summary>
        public Color Color
        {
            get { return Window.Color; }
        }

        /// <summary>Gets the window as the spectrum display draws it.</summary>
        internal Mustang.Controls.Spectrum.EnergyWindow Window { get; }
    }
}

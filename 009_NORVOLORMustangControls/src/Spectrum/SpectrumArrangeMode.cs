/*
 * Arrangement choices relative to the spectrum: above, within, or within scaling bounds.
 */
namespace NORVOLOR.Mustang.Controls.Spectrum
{
    public enum SpectrumArrangeMode
    {
        AboveSpectrum,
        WithinSpectrum,
        WithinScalingBounds
    }
}

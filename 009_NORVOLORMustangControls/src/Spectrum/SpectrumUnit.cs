/*
 * Spectrum units with explicit values: CountsPerSecondPerEv 0, Counts 1, CountsPerSecond 2.
 */
namespace NORVOLOR.Mustang.Controls.Spectrum
{
    public enum SpectrumUnit
    {
        CountsPerSecondPerEv,
        CountsPerSecond = 2,
        Counts = 1
    }
}

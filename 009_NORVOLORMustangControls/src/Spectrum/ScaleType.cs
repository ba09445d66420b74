/*
 * Axis scale choice: Linear, the zero default, or Logarithmic.
 */
namespace NORVOLOR.Mustang.Controls.Spectrum
{
    public enum ScaleType
    {
        Linear,
        Logarithmic,
    }
}

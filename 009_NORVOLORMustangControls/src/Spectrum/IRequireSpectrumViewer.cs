/*
 * Marks a component that takes a settable spectrum viewer reference.
 */
namespace NORVOLOR.Mustang.Controls.Spectrum
{
    public interface IRequireSpectrumViewer
    {
        ISpectrumViewer SpectrumViewer { get; set; }
    }
}

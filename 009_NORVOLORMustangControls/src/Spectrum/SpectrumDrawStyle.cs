/*
 * Groups the spectrum display choices: draw style, label confidence, label visibility and
 * noise-peak mode, each defaulting to its first member.
 */
namespace NORVOLOR.Mustang.Controls.Spectrum
{
    public enum SpectrumDrawStyle
    {
        Histogram,
        Line,
        Smooth
    }

    public enum SpectrumLabelConfidence
    {
        High,
        Medium,
        Low
    }

    public enum SpectrumLabelVisibility
    {
        Automatic,
        Visible,
        Invisible
    }

    public enum SpectrumNoisePeakMode
    {
        ShowInclude,
        ShowExclude,
        Hide
    }
}

/*
 * Holds two mutable double settings; neither value's range is checked.
 */
namespace NORVOLOR.Mustang.Controls.BrightnessContrastDialog
{
    public class BrightnessContrastStructure
    {
        public double Brightness { get; set; }
        public double Contrast { get; set; }
    }
}

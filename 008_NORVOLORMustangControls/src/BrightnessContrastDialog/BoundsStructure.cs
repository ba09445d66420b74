/*
 * Holds a pair of mutable double values; their order is not enforced.
 */
namespace NORVOLOR.Mustang.Controls.BrightnessContrastDialog
{
    public class BoundsStructure
    {
        public double LowerValue { get; set; }
        public double UpperValue { get; set; }
    }
}

/*
 * Kind of split geometry to draw: Unknown by default or WdsScanRegion.
 */
namespace NORVOLOR.Mustang.Controls.Spectrum
{
    public enum SplitGeometryDrawType
    {
        Unknown,
        WdsScanRegion
    }
}

/*
 * Adds a scan direction, Same or Alternating, and a translation that returns this same interface
 * to the common scan-shape members.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes
{
    public interface ILineScanShapeList: IScanShapeBase
    {
        #region properties
        Direction ScanDirection { get; }
        #endregion

        ILineScanShapeList Translate(System.Windows.Vector translation);
    }
}

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes
{
    /// <summary>
    /// A scan of a single point, given by the shape's offset.
    /// </summary>
    public interface IPointScanShape : IScanShapeBase
    {
    }
}

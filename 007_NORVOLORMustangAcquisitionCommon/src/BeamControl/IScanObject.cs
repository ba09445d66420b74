namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;

    /// <summary>
    /// Defines a ScanObject
    /// </summary>
    public interface IScanObject
    {
        /// <summary>
        /// Gets an optional identifier for the ScanObject.
        /// </summary>
        int? Identifier { get; }

        /// <summary>
        /// Scan object properties.
        /// </summary>
        PropertyObjectCollection Properties { get; }

        /// <summary>
        /// Gets the shape to be scanned by the beam.
        /// Can be an ObjectGroup.
        /// </summary>
        IScanShapeBase Shape { get; }
    }
}

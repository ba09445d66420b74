namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    using System.Collections.Generic;

    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes;

    /// <summary>
    /// Scan object collection.
    /// </summary>
    public interface IScanObjectCollection : IList<IScanObject>
    {
        /// <summary>
        /// Gets the objects.
        /// </summary>
        IReadOnlyCollection<IScanObject> ScanObjects { get; }

        /// <summary>
        /// Gets the lines.
        /// </summary>
        IReadOnlyCollection<ILineScanShape> Lines { get; }

        /// <summary>
        /// Gets the total points.
        /// </summary>
        int TotalPoints { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is frozen.
        /// </summary>
        bool IsFrozen { get; }

        /// <summary>
        /// Freeze this instance.
        /// </summary>
        void Freeze();
    }
}

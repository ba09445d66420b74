using System.Collections.Generic;

namespace NORVOLOR.Extender.Data.Ed
{
    /// <summary>
    /// ED data that is filled by device segments.
    /// </summary>
    public interface IEdAcquirer
    {
        /// <summary>
        /// Gets the segments that deliver the data.
        /// </summary>
        IEnumerable<EdDeviceSegment> SegmentIds { get; }
    }
}

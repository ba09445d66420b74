using System;
using System.Collections.Generic;
using System.Windows;
using NORVOLOR.Extender.Data.Ed;

namespace NORVOLOR.Extender.Data
{
    /// <summary>
    /// Raised when pixels of spatial data have received data from some of its device segments.
    /// </summary>
    public class SpatialDataChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SpatialDataChangedEventArgs"/> class.
        /// </summary>
        /// <param name="changedPixels">The pixels that changed.</param>
        /// <param name="ids">The segments whose data arrived.</param>
        public SpatialDataChangedEventArgs(Int32Rect changedPixels, IEnumerable<EdDeviceSegment> ids)
        {
            ChangedPixels = changedPixels;
            Ids = ids;
        }

        /// <summary>
        /// Gets the pixels that changed.
        /// </summary>
        public Int32Rect ChangedPixels { get; }

        /// <summary>
        /// Gets the segments whose data arrived.
        /// </summary>
        public IEnumerable<EdDeviceSegment> Ids { get; }
    }
}

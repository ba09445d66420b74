using System;
using System.Windows;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition
{
    /// <summary>
    ///     Event data raised when an acquisition has
    ///     completed
    /// </summary>
    public class AcquisitionCompleteEventArgs : EventArgs
    {
        public AcquisitionCompleteEventArgs(AcquisitionResult acquisitionResult)
        {
            this.AcquisitionResult = acquisitionResult;
        }

        public AcquisitionResult AcquisitionResult
        {
            // Set only by the constructor, so the result stays fixed after the event data is
            // created.
            get; private set;
        }
    }
}

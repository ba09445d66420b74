using System.Collections.Generic;
using System.Linq;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Data.Region;

namespace NORVOLOR.Extender.Acquisition.XSync
{
    /// <summary>
    /// The settings of an XSync ED map acquisition.
    /// </summary>
    internal sealed class XSyncEdMapSettings : IXSyncEdMapSettings
    {
        /// <inheritdoc />
        public IEdSettings EdSettings { get; } = new EdSettings();

        /// <inheritdoc />
        public IEdCapabilities EdCapabilities
        {
            get { return EdHardware.Capabilities; }
        }

        /// <inheritdoc />
        public IXSyncSettings XSyncSettings { get; } = new XSyncSettings();

        /// <inheritdoc />
        public bool AcquireSpectrum { get; set; } = true;

        /// <summary>Gets the region's chords, or null.</summary>
        public IChordListRegion Region
        {
            // Null when no region was made or the region made is not a chord-list region.
            get { return ((XSyncRegion)XSyncSettings.AcquisitionRegion).Region as IChordListRegion; }
        }

        /// <inheritdoc />
        public ValidationResults Validate()
        {
            // Starts from the hardware's own complaints about the ED settings, then adds the
            // scan's.
            List<string> errors = EdHardware.Capabilities.Check(EdSettings);
            // Region is tested for null first, so ChordList is never read on a null region.
            if (Region == null || !Region.ChordList.Any())
            {
                errors.Add("The acquisition region is not a chord list with chords.");
            }

            if (XSyncSettings.FrameCount < 1)
            {
                errors.Add("At least one frame must be scanned.");
            }

            // The bin factor is checked only in LineSync, the only mode in which the controller
            // uses it.
            if (XSyncSettings.SynchronizationMode == XSyncMode.LineSync && XSyncSettings.LineSync.BinFactorY < 1)
            {
                errors.Add("The line bin factor must be positive.");
            }

            return new ValidationResults(errors);
        }
    }
}

using System.Linq;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Acquisition.XSync;
using NORVOLOR.Extender.DetectorControl;
using NORVOLOR.Extender.MonitorControl;

namespace NORVOLOR.Extender.Acquisition
{
    /// <summary>
    /// Creates the acquisition settings and controllers, connected to the instrument's hardware.
    /// </summary>
    public static class AcquireFactory
    {
        /// <summary>
        /// Creates XSync ED map settings for all ED devices, each enabled.
        /// </summary>
        /// <returns>New settings.</returns>
        public static IXSyncEdMapSettings CreateXSyncEdMapSettings()
        {
            return new XSyncEdMapSettings();
        }

        /// <summary>
        /// Creates ED spectrum settings for all ED devices, each enabled.
        /// </summary>
        /// <returns>New settings.</returns>
        public static IEdSpectrumSettings CreateEdSpectrumSettings()
        {
            return new EdSpectrumSettings();
        }

        /// <summary>
        /// Creates an ED spectrum acquisition controller.
        /// </summary>
        /// <returns>A new controller.</returns>
        public static IEdSpectrumAcquisitionController CreateEdSpectrumServer()
        {
            return new EdSpectrumAcquisitionController();
        }

        /// <summary>
        /// Creates an XSync ED map acquisition controller.
        /// </summary>
        /// <returns>A new controller.</returns>
        public static IXSyncEdMapAcquisitionController CreateXSyncEdMapServer()
        {
            return new XSyncEdMapAcquisitionController();
        }

        /// <summary>
        /// Creates a monitor of the ED devices' count rate and dead time.
        /// </summary>
        /// <returns>A new monitor.</returns>
        public static IMonitoringController CreateMonitorControl()
        {
            return new MonitoringController();
        }

        /// <summary>
        /// Creates one control per ED detector.
        /// </summary>
        /// <returns>The detector controls.</returns>
        public static IEdDetectorControl[] CreateEdDetectorControl()
        {
            return EdHardware.Detectors.Select(p => (IEdDetectorControl)new EdDetectorControl(p.Key, p.Value)).ToArray();
        }
    }
}

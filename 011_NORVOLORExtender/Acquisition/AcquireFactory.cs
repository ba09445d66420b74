using System.Linq;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Acquisition.Image;
using NORVOLOR.Extender.Acquisition.Quant;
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
        /// <exception cref="LicenseCheckException">The high-speed mapping module is not licensed.</exception>
        public static IXSyncEdMapAcquisitionController CreateXSyncEdMapServer()
        {
            LicenseCheck.AssertExtenderHighSpeedMappingModuleEnable();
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

        /// <summary>
        /// Creates ED map settings for all ED devices, each enabled, 1 ms per pixel.
        /// </summary>
        /// <returns>New settings.</returns>
        public static IEdMapSettings CreateEdMapSettings()
        {
            return new EdMapSettings();
        }

        /// <summary>
        /// Creates an ED map acquisition controller.
        /// </summary>
        /// <returns>A new controller.</returns>
        public static IEdMapAcquisitionController CreateEdMapServer()
        {
            return new EdMapAcquisitionController();
        }

        /// <summary>
        /// Creates ED linescan settings for all ED devices, each enabled, 10 ms per point.
        /// </summary>
        /// <returns>New settings.</returns>
        public static IEdLinescanSettings CreateEdLinescanSettings()
        {
            return new EdLinescanSettings();
        }

        /// <summary>
        /// Creates an ED linescan acquisition controller.
        /// </summary>
        /// <returns>A new controller.</returns>
        public static IEdLinescanAcquisitionController CreateEdLinescanServer()
        {
            return new EdLinescanAcquisitionController();
        }

        /// <summary>
        /// Creates chord list settings for all ED devices, each enabled, 100 ms per pixel.
        /// </summary>
        /// <returns>New settings.</returns>
        public static IEdChordListSettings CreateEdChordListSettings()
        {
            return new EdChordListSettings();
        }

        /// <summary>
        /// Creates a chord list acquisition controller.
        /// </summary>
        /// <returns>A new controller.</returns>
        /// <exception cref="LicenseCheckException">The high-speed mapping module is not licensed.</exception>
        public static IEdChordListAcquisitionController CreateEdChordListServer()
        {
            LicenseCheck.AssertExtenderHighSpeedMappingModuleEnable();
            return new EdChordListAcquisitionController();
        }

        /// <summary>
        /// Creates electron image settings.
        /// </summary>
        /// <returns>New settings.</returns>
        public static IImageAcquisitionSettings CreateImageSettings()
        {
            return new ImageAcquisitionSettings();
        }

        /// <summary>
        /// Creates an electron image acquisition controller.
        /// </summary>
        /// <returns>A new controller.</returns>
        public static IImageAcquisitionController CreateImageServer()
        {
            return new ImageAcquisitionController();
        }

        /// <summary>
        /// Creates quant calibration settings for all ED devices, each enabled.
        /// </summary>
        /// <returns>New settings.</returns>
        public static IQuantCalibrationSettings CreateQuantCalibrationSettings()
        {
            return new QuantCalibrationSettings();
        }

        /// <summary>
        /// Creates a quant calibration controller.
        /// </summary>
        /// <returns>A new controller.</returns>
        public static IQuantCalibrationController CreateQuantCalibrationServer()
        {
            return new QuantCalibrationController();
        }
    }
}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using NORVOLOR.Extender.Acquisition;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Acquisition.Image;
using NORVOLOR.Extender.Acquisition.Quant;
using NORVOLOR.Extender.DetectorControl;
using NORVOLOR.Extender.MonitorControl;
using NORVOLOR.Extender.Processing;
using NORVOLOR.Extender.Processing.Ed;
using NORVOLOR.Extender.Processing.Quant;

namespace NORVOLOR.Extender.WPF.Testharness
{
    /// <summary>
    /// Holds the Extender objects the harness's windows share, each made through the Extender
    /// factories when it is first asked for; and the file helpers. None of these is licence-checked:
    /// only AcquireFactory.CreateEdChordListServer and CreateXSyncEdMapServer check the licence,
    /// and their windows make their own servers.
    /// </summary>
    public static class OIHelper
    {
        private static IEdSpectrumSettings edSpectrumSettings;
        private static IEdSpectrumAcquisitionController edSpectrumAcquisitionController;
        private static IImageAcquisitionSettings imageSettings;
        private static IImageAcquisitionController imageAcquisitionController;
        private static IMonitoringController monitoringController;
        private static IEdDetectorControl edDetectorControl;
        private static IEdSpectrumProcessing edSpectrumProcessing;
        private static IAutoIdSettings autoIdSettings;
        private static ISEMQuantSettings semQuantSettings;
        private static IQuantCalibrationSettings quantCalibrationSettings;
        private static IQuantCalibrationController quantCalibrationController;

        /// <summary>Gets the ED spectrum settings.</summary>
        public static IEdSpectrumSettings EdSpectrumSettings
        {
            get { return edSpectrumSettings ?? (edSpectrumSettings = AcquireFactory.CreateEdSpectrumSettings()); }
        }

        /// <summary>Gets the ED spectrum acquisition controller.</summary>
        public static IEdSpectrumAcquisitionController EdSpectrumAcquisitionController
        {
            get { return edSpectrumAcquisitionController ?? (edSpectrumAcquisitionController = AcquireFactory.CreateEdSpectrumServer()); }
        }

        /// <summary>Gets the electron image settings.</summary>
        public static IImageAcquisitionSettings ImageSettings
        {
            get { return imageSettings ?? (imageSettings = AcquireFactory.CreateImageSettings()); }
        }

        /// <summary>Gets the electron image acquisition controller.</summary>
        public static IImageAcquisitionController ImageAcquisitionController
        {
            get { return imageAcquisitionController ?? (imageAcquisitionController = AcquireFactory.CreateImageServer()); }
        }

        /// <summary>Gets the monitor of the ED devices.</summary>
        public static IMonitoringController MonitoringController
        {
            get { return monitoringController ?? (monitoringController = AcquireFactory.CreateMonitorControl()); }
        }

        /// <summary>Gets the control of the first ED detector, or null if there is none.</summary>
        public static IEdDetectorControl EDDetectorControl
        {
            get { return edDetectorControl ?? (edDetectorControl = AcquireFactory.CreateEdDetectorControl().FirstOrDefault()); }
        }

        /// <summary>Gets the ED spectrum processing.</summary>
        public static IEdSpectrumProcessing EdSpectrumProcessing
        {
            get { return edSpectrumProcessing ?? (edSpectrumProcessing = ProcessingFactory.CreateSpectrumProcessing()); }
        }

        /// <summary>Gets the auto ID settings.</summary>
        public static IAutoIdSettings AutoIdSettings
        {
            get { return autoIdSettings ?? (autoIdSettings = ProcessingFactory.CreateAutoIdSettings()); }
        }

        /// <summary>Gets the SEM quant settings.</summary>
        public static ISEMQuantSettings SEMQuantSettings
        {
            get { return semQuantSettings ?? (semQuantSettings = ProcessingFactory.CreateSEMQuantSettings()); }
        }

        /// <summary>Gets the quant calibration settings.</summary>
        public static IQuantCalibrationSettings QuantCalibrationSettings
        {
            get { return quantCalibrationSettings ?? (quantCalibrationSettings = AcquireFactory.CreateQuantCalibrationSettings()); }
        }

        /// <summary>Gets the quant calibration controller.</summary>
        public static IQuantCalibrationController QuantCalibrationController
        {
            get { return quantCalibrationController ?? (quantCalibrationController = AcquireFactory.CreateQuantCalibrationServer()); }
        }

        /// <summary>
        /// Gives the scan sizes (pixels across the field) from 64 to 8192 whose pixel size, a
        /// fraction of the field width, lies in the given range.
        /// </summary>
        /// <param name="minimumPixelSize">The smallest pixel size.</param>
        /// <param name="maximumPixelSize">The largest pixel size.</param>
        /// <returns>The scan sizes, smallest first.</returns>
        public static IEnumerable<int> GetScanSizes(double minimumPixelSize, double maximumPixelSize)
        {
            return Enumerable.Range(6, 8).Select(i => 1 << i).Where(s => 1d / s >= minimumPixelSize && 1d / s <= maximumPixelSize).ToList();
        }

        /// <summary>
        /// Reads a file's bytes.
        /// </summary>
        /// <param name="fileName">The file.</param>
        /// <returns>Its bytes.</returns>
        public static byte[] FileToByteArray(string fileName)
        {
            return File.ReadAllBytes(fileName);
        }

        /// <summary>
        /// Writes bytes to a file, replacing it.
        /// </summary>
        /// <param name="fileName">The file.</param>
        /// <param name="data">The bytes.</param>
        public static void ByteArrayToFile(string fileName, byte[] data)
        {
            File.WriteAllBytes(fileName, data);
        }
    }
}

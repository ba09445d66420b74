using NORVOLOR.Extender.Processing.Ed;
using NORVOLOR.Extender.Processing.Quant;

namespace NORVOLOR.Extender.Processing
{
    /// <summary>
    /// Creates the processing objects and their settings.
    /// </summary>
    public static class ProcessingFactory
    {
        /// <summary>
        /// Creates element identification settings with no known or excluded element.
        /// </summary>
        /// <returns>New settings.</returns>
        public static IAutoIdSettings CreateAutoIdSettings()
        {
            return new AutoIdSettings();
        }

        /// <summary>
        /// Creates the processing of ED spectra.
        /// </summary>
        /// <returns>A new processing.</returns>
        public static IEdSpectrumProcessing CreateSpectrumProcessing()
        {
            return new EdSpectrumProcessing();
        }

        /// <summary>
        /// Creates SEM quantification settings: normalised, the spectrum's identified elements.
        /// </summary>
        /// <returns>New settings.</returns>
        public static ISEMQuantSettings CreateSEMQuantSettings()
        {
            return new SEMQuantSettings();
        }

        /// <summary>
        /// Creates a map processor that fits the elements' lines.
        /// </summary>
        /// <returns>A new processor.</returns>
        public static IEdMapFLSProcessor CreateEdMapFLSProcessor()
        {
            return new EdMapProcessor(true);
        }

        /// <summary>
        /// Creates the settings of FLS processing.
        /// </summary>
        /// <returns>New settings.</returns>
        public static IEdMapFLSSettings CreateEdMapFLSSettings()
        {
            return new EdMapProcessingSettings();
        }

        /// <summary>
        /// Creates a map processor that counts a window around each element's line.
        /// </summary>
        /// <returns>A new processor.</returns>
        public static IEdMapWindowIntegralProcessor CreateEdMapWindowIntegralProcessor()
        {
            return new EdMapProcessor(false);
        }

        /// <summary>
        /// Creates the settings of window integral processing.
        /// </summary>
        /// <returns>New settings.</returns>
        public static IEdMapWindowIntegralSettings CreateEdMapWindowIntegralSettings()
        {
            return new EdMapProcessingSettings();
        }

        /// <summary>
        /// Creates a linescan processor that fits the elements' lines.
        /// </summary>
        /// <returns>A new processor.</returns>
        public static IEdLineFLSProcessor CreateEdLineFLSProcessor()
        {
            return new EdLineProcessor(true);
        }

        /// <summary>
        /// Creates a linescan processor that counts a window around each element's line.
        /// </summary>
        /// <returns>A new processor.</returns>
        public static IEdLineWindowIntegralProcessor CreateEdLineWindowIntegralProcessor()
        {
            return new EdLineProcessor(false);
        }
    }
}

using System.IO;
using System.Text;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Data.Image;

namespace NORVOLOR.Extender.Data
{
    /// <summary>
    /// Loads ED spectra and electron images saved in this API's formats.
    /// </summary>
    public static class DataFactory
    {
        /// <summary>
        /// Loads a spectrum saved by <see cref="IEdSpectrum.Save"/>.
        /// </summary>
        /// <param name="data">The file's bytes.</param>
        /// <returns>The spectrum.</returns>
        /// <exception cref="System.Runtime.Serialization.SerializationException">The data are not a spectrum.</exception>
        public static IEdSpectrum LoadEdSpectrum(byte[] data)
        {
            return DataFormat.LoadSpectrum(data);
        }

        /// <summary>
        /// Loads a spectrum exported as EMSA/MAS text (.iex).
        /// </summary>
        /// <param name="path">The file.</param>
        /// <returns>The spectrum.</returns>
        /// <exception cref="System.Runtime.Serialization.SerializationException">The file is not such a spectrum.</exception>
        public static IEdSpectrum LoadEdSpectrumFromIex(string path)
        {
            return DataFormat.LoadEmsa(File.ReadAllText(path, Encoding.UTF8));
        }

        /// <summary>
        /// Loads an electron image saved by <see cref="IImageCorrection.Save"/>.
        /// </summary>
        /// <param name="data">The file's bytes.</param>
        /// <returns>The image.</returns>
        /// <exception cref="System.Runtime.Serialization.SerializationException">The data are not an image.</exception>
        public static IElectronImage LoadElectronImage(byte[] data)
        {
            return DataFormat.LoadImage(data);
        }
    }
}

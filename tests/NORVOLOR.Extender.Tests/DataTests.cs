/*
 * Tests the spectrum file formats: a native save and load round trip, an EMSA-style .iex import,
 * and refusal of data in the wrong format or cut short. Counts gives other tests a spectrum's
 * channel data.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using NORVOLOR.Extender.Data;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Processing;
using Xunit;

namespace NORVOLOR.Extender.Tests
{
    /// <summary>
    /// The files the harness saves and opens.
    /// </summary>
    public class DataTests
    {
        [Fact]
        public void SavedSpectrumLoadsBackEqual()
        {
            IEdSpectrum spectrum = ProcessingTests.Acquire(0.5);
            spectrum.Label = "Steel 1";
            spectrum.SetIdentifiedElement(26, true);

            // Loads a spectrum from the bytes that Save produced.
            IEdSpectrum loaded = DataFactory.LoadEdSpectrum(spectrum.Save());

            Assert.Equal(Counts(spectrum), Counts(loaded));
            Assert.Equal(spectrum.RealTimeSeconds, loaded.RealTimeSeconds);
            Assert.Equal(spectrum.LiveTimeSeconds, loaded.LiveTimeSeconds);
            Assert.Equal(spectrum.ZeroChannelValue, loaded.ZeroChannelValue);
            Assert.Equal("Steel 1", loaded.Label);
            Assert.Equal(new[] { 26 }, loaded.IdentifiedElements);
            // Saving the loaded copy gives the same bytes, so nothing is lost or reordered in the
            // round trip.
            Assert.Equal(spectrum.Save(), loaded.Save());
        }

        [Fact]
        public void IexExportLoadsOnItsEnergyScale()
        {
            IEdSpectrum spectrum = ProcessingTests.Acquire(1);
            int[] counts = Counts(spectrum);
            var text = new StringBuilder("#FORMAT      : EMSA/MAS Spectral Data File\n#TITLE       : Exported\n#XUNITS      : eV\n");
            // XPERCHAN spreads 20 keV over all channels, and OFFSET turns the keV zero into eV.
            // For example, 1024 channels gives 19.53 eV per channel.
            text.AppendFormat(CultureInfo.InvariantCulture, "#NPOINTS     : {0}\n#XPERCHAN    : {1}\n#OFFSET      : {2}\n#LIVETIME  -s: 1.5\n#REALTIME  -s: 2\n#SPECTRUM    : Spectral Data Starts Here\n", counts.Length, 20000.0 / counts.Length, 1000 * spectrum.ZeroChannelValue);
            for (int c = 0; c < counts.Length; c++)
            {
                // Each data line is the channel's energy in eV, then its count.
                text.AppendFormat(CultureInfo.InvariantCulture, "{0}, {1}\n", 1000 * (spectrum.ZeroChannelValue + (c * 20.0 / counts.Length)), counts[c]);
            }

            text.Append("#ENDOFDATA   : \n");
            string path = Path.Combine(Path.GetTempPath(), "extender-test.iex");
            File.WriteAllText(path, text.ToString());

            IEdSpectrum loaded = DataFactory.LoadEdSpectrumFromIex(path);

            Assert.Equal(counts, Counts(loaded));
            Assert.Equal("Exported", loaded.Label);
            Assert.Equal(1.5, loaded.LiveTimeSeconds);
            Assert.Equal(2, loaded.RealTimeSeconds);
            // The Fe peak lands on its line only if the loader used the file's energy scale.
            Assert.InRange(ProcessingFactory.CreateSpectrumProcessing().CalculatePeakParameters(loaded, 26).Centre, 6.383, 6.423);
        }

        [Fact]
        public void DataInAnotherFormatIsRefused()
        {
            // Bytes that declare another format are refused.
            Assert.Throws<SerializationException>(() => DataFactory.LoadEdSpectrum(Encoding.UTF8.GetBytes("Format=NORVOLOR.Extender.Image 1\nData=1\n")));
            // Spectrum bytes are refused when loaded as an image.
            Assert.Throws<SerializationException>(() => DataFactory.LoadElectronImage(ProcessingTests.Acquire(0.1).Save()));
            // The first 2000 bytes of a saved spectrum are refused as incomplete.
            byte[] truncated = ProcessingTests.Acquire(0.1).Save().Take(2000).ToArray();
            Assert.Throws<SerializationException>(() => DataFactory.LoadEdSpectrum(truncated));
        }

        /// <summary>
        /// Copies all channel counts into a new array, sized from the spectrum's channel count.
        /// </summary>
        internal static int[] Counts(IEdSpectrum spectrum)
        {
            var counts = new int[spectrum.NumberOfChannels];
            spectrum.GetChannelData(counts);
            return counts;
        }
    }
}

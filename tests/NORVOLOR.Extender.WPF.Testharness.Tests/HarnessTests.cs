/*
 * These tests load the comparison spectra compiled into the harness's WPF resources and check that
 * each parses through DataFactory under its expected label. They also check that the scan sizes
 * from OIHelper.GetScanSizes correspond to pixel sizes within the given bounds.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Resources;
using NORVOLOR.Extender.Data;
using NORVOLOR.Extender.WPF.Testharness;
using Xunit;

namespace NORVOLOR.Extender.WPF.Testharness.Tests
{
    /// <summary>
    /// The logic under the harness's screens that runs without WPF: the comparison spectra it
    /// ships and the scan sizes it offers.
    /// </summary>
    public class HarnessTests
    {
        [Fact]
        public void ComparisonSpectraLoadThroughDataFactoryUnderTheirLabels()
        {
            var assembly = typeof(OIHelper).Assembly;
            string[] labels;
            // WPF stores its compiled resources in the assembly's g.resources stream, keyed by
            // lower-case relative path, so the spectra are found by their folder prefix.
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream("NORVOLOR.Extender.WPF.Testharness.g.resources")))
            {
                labels = reader.Cast<DictionaryEntry>()
                    .Where(e => ((string)e.Key).StartsWith("comparisonspectra/"))
                    .OrderBy(e => (string)e.Key)
                    .Select(e =>
                    {
                        // Each resource stream is copied out because LoadEdSpectrum takes a byte
                        // array.
                        var data = new MemoryStream();
                        ((Stream)e.Value).CopyTo(data);
                        return DataFactory.LoadEdSpectrum(data.ToArray()).Label;
                    })
                    .ToArray();
            }

            Assert.Equal(new[] { "Nickel", "Preview spectrum", "Tungsten particle" }, labels);
        }

        [Fact]
        public void ScanSizesAreThoseWhosePixelFitsTheScanCapabilities()
        {
            var capabilities = OIHelper.ImageSettings.ScanCapabilities;

            var sizes = OIHelper.GetScanSizes(capabilities.MinimumPixelSize, capabilities.MaximumPixelSize).ToList();

            Assert.NotEmpty(sizes);
            // A size s gives a pixel of 1/s of the field, and that must lie within the capability
            // bounds.
            Assert.All(sizes, s => Assert.InRange(1d / s, capabilities.MinimumPixelSize, capabilities.MaximumPixelSize));
            // The bounds 1/512 to 1/128 admit exactly 128, 256 and 512, listed in ascending order.
            Assert.Equal(new[] { 128, 256, 512 }, OIHelper.GetScanSizes(1d / 512, 1d / 128));
        }
    }
}

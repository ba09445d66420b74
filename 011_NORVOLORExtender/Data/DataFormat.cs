/*
 * Converts spectra and images to and from their Key=Value text and parses EMSA/MAS exports. The
 * save methods write each property through Line and Number, with the "Data=" entry last.
 * LoadSpectrum and LoadImage first pass the bytes to Read, which splits off the data, maps the
 * other lines to keys and checks the Format tag. Required then pulls each needed key. Any missing
 * key, unparsable number or size mismatch ends in a SerializationException. LoadEmsa runs its own
 * line-by-line parser, because EMSA headers use "#KEY: value" and not "Key=Value".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Data.Image;

namespace NORVOLOR.Extender.Data
{
    /// <summary>
    /// The file formats of this API. Each is UTF-8 text, one "Key=Value" line per property and
    /// then the data, numbers in the invariant culture:
    /// <list type="bullet">
    /// <item>ED spectrum (.esd, .spec): "Format=NORVOLOR.Extender.EdSpectrum 1", Label,
    /// RealTimeSeconds, LiveTimeSeconds, ZeroChannelValue (keV), ChannelWidth (keV),
    /// IdentifiedElements (atomic numbers, comma separated), NumberOfChannels, then "Data=" and
    /// the counts, comma separated.</item>
    /// <item>Electron image (.img): "Format=NORVOLOR.Extender.Image 1", Label, Width, Height,
    /// PixelSize (fraction of the field width), then "Data=" and one line per image line of
    /// comma separated values.</item>
    /// <item>Exported spectrum (.iex): the EMSA/MAS spectral data text format (ISO 22029): "#KEY -unit:
    /// value" lines, the unit optional (NPOINTS, XPERCHAN and OFFSET in the XUNITS, keV when none
    /// is given, LIVETIME and REALTIME in s, TITLE),
    /// "#SPECTRUM" and one "energy, counts" line per channel up to "#ENDOFDATA".</item>
    /// </list>
    /// </summary>
    internal static class DataFormat
    {
        /// <summary>
        /// Read compares the Format line to these tags exactly, so a file carrying any other tag
        /// text is rejected.
        /// </summary>
        private const string SpectrumFormat = "NORVOLOR.Extender.EdSpectrum 1";
        private const string ImageFormat = "NORVOLOR.Extender.Image 1";

        public static byte[] SaveSpectrum(EdSpectrum spectrum)
        {
            var text = new StringBuilder();
            Line(text, "Format", SpectrumFormat);
            Line(text, "Label", spectrum.Label);
            Line(text, "RealTimeSeconds", Number(spectrum.RealTimeSeconds));
            Line(text, "LiveTimeSeconds", Number(spectrum.LiveTimeSeconds));
            Line(text, "ZeroChannelValue", Number(spectrum.ZeroChannelValue));
            Line(text, "ChannelWidth", Number(spectrum.ChannelWidth));
            Line(text, "IdentifiedElements", string.Join(",", spectrum.IdentifiedElements));
            Line(text, "NumberOfChannels", Number(spectrum.NumberOfChannels));
            // Data has to be written last, because Read treats everything after the first
            // "\nData=" as data and not as properties.
            Line(text, "Data", string.Join(",", spectrum.GetChannelData()));
            return Encoding.UTF8.GetBytes(text.ToString());
        }

        public static EdSpectrum LoadSpectrum(byte[] data)
        {
            var values = Read(data, SpectrumFormat);
            // The (int) cast drops fractions, so "12.7" loads as 12.
            int[] counts = Numbers(Required(values, "Data")).Select(v => (int)v).ToArray();
            var spectrum = new EdSpectrum((int)Number(Required(values, "NumberOfChannels")), Number(Required(values, "ZeroChannelValue")), Number(Required(values, "ChannelWidth")));
            // This is the only consistency check between the two fields, so a count list that is
            // shorter or longer than NumberOfChannels is refused.
            if (counts.Length != spectrum.NumberOfChannels)
            {
                throw new SerializationException("The spectrum's data do not match its number of channels.");
            }

            spectrum.Label = Required(values, "Label");
            spectrum.SetData(counts, Number(Required(values, "RealTimeSeconds")), Number(Required(values, "LiveTimeSeconds")));
            // An empty IdentifiedElements value gives no elements, because Numbers skips blank
            // entries.
            spectrum.SetIdentifiedElements(Numbers(Required(values, "IdentifiedElements")).Select(v => (int)v));
            return spectrum;
        }

        public static EdSpectrum LoadEmsa(string text)
        {
            var header = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var counts = new List<int>();
            bool inData = false;
            // Lines are trimmed after splitting on '\n', which also removes the '\r' of CRLF
            // files; blank lines are dropped.
            foreach (string raw in text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                if (raw.StartsWith("#", StringComparison.Ordinal))
                {
                    int colon = raw.IndexOf(':');
                    // The key is the text between '#' and the first ':', cut at the first '-' so a
                    // unit is dropped. For example, "#XPERCHAN -eV: 10" gives key XPERCHAN and
                    // value "10".
                    string key = (colon < 0 ? raw.Substring(1) : raw.Substring(1, colon - 1)).Split('-')[0].Trim();
                    // Only lines after "#SPECTRUM" are counted. Any later '#' line, such as
                    // "#ENDOFDATA", switches counting off again.
                    inData = key.Equals("SPECTRUM", StringComparison.OrdinalIgnoreCase);
                    header[key] = colon < 0 ? string.Empty : raw.Substring(colon + 1).Trim();
                }
                else if (inData)
                {
                    string[] pair = raw.Split(',');
                    // Only the last comma field is read, so both "energy, counts" lines and
                    // single-value lines work. Math.Round rounds halves to even, so 2.5 becomes 2.
                    counts.Add((int)Math.Round(Number(pair[pair.Length - 1])));
                }
            }

            string[] required = { "XPERCHAN", "OFFSET" };
            // NPOINTS is not required: the channel count is the number of data lines read.
            if (counts.Count == 0 || required.Any(k => !header.ContainsKey(k)))
            {
                throw new SerializationException("The file is not an EMSA/MAS spectrum with XPERCHAN, OFFSET and data.");
            }

            string value;
            // Only an XUNITS of "eV" is rescaled. For example, XPERCHAN 10 in eV gives a channel
            // width of 0.01 keV. A missing unit, or any other unit, is taken as keV.
            double keV = header.TryGetValue("XUNITS", out value) && value.Equals("eV", StringComparison.OrdinalIgnoreCase) ? 0.001 : 1;
            var spectrum = new EdSpectrum(counts.Count, keV * Number(header["OFFSET"]), keV * Number(header["XPERCHAN"]));
            spectrum.Label = header.TryGetValue("TITLE", out value) ? value : string.Empty;
            // REALTIME and LIVETIME default to 0 when the header lacks them.
            spectrum.SetData(
                counts.ToArray(),
                header.TryGetValue("REALTIME", out value) ? Number(value) : 0,
                header.TryGetValue("LIVETIME", out value) ? Number(value) : 0);
            return spectrum;
        }

        public static byte[] SaveImage(string label, int width, int height, double pixelSize, Func<int, int, double> pixel)
        {
            var text = new StringBuilder();
            Line(text, "Format", ImageFormat);
            Line(text, "Label", label);
            Line(text, "Width", Number(width));
            Line(text, "Height", Number(height));
            Line(text, "PixelSize", Number(pixelSize));
            // The data start on the line after "Data=", one line per image row. pixel is called as
            // (x, y) for every x of a row before moving to the next y.
            text.Append("Data=\n");
            for (int y = 0; y < height; y++)
            {
                text.Append(string.Join(",", Enumerable.Range(0, width).Select(x => Number(pixel(x, y))))).Append('\n');
            }

            return Encoding.UTF8.GetBytes(text.ToString());
        }

        public static ElectronImage LoadImage(byte[] data)
        {
            var values = Read(data, ImageFormat);
            int width = (int)Number(Required(values, "Width"));
            int height = (int)Number(Required(values, "Height"));
            // Turning newlines into commas flattens the rows into one list in row order. A 3×2
            // image therefore needs exactly 6 values.
            double[] pixels = Numbers(Required(values, "Data").Replace('\n', ',')).ToArray();
            if (width <= 0 || height <= 0 || pixels.Length != width * height)
            {
                throw new SerializationException("The image's data do not match its size.");
            }

            return new ElectronImage(width, height, Number(Required(values, "PixelSize")), pixels) { Label = Required(values, "Label") };
        }

        private static Dictionary<string, string> Read(byte[] data, string format)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // Removing '\r' lets files saved with CRLF line ends parse like LF files.
            string text = Encoding.UTF8.GetString(data).Replace("\r", string.Empty);
            var values = new Dictionary<string, string>();
            // The leading '\n' means "Data=" is only found at the start of a line after the first.
            // The 6 skipped characters are exactly "\nData=".
            int dataStart = text.IndexOf("\nData=", StringComparison.Ordinal);
            if (dataStart >= 0)
            {
                // Trim('\n') drops the newline that SaveImage writes after "Data=" and any
                // trailing ones.
                values["Data"] = text.Substring(dataStart + 6).Trim('\n');
                text = text.Substring(0, dataStart);
            }

            foreach (string line in text.Split('\n'))
            {
                int equals = line.IndexOf('=');
                // A line splits at its first '='. Values may therefore contain '=', lines without
                // a key before '=' are ignored, and a repeated key keeps its last value.
                if (equals > 0)
                {
                    values[line.Substring(0, equals)] = line.Substring(equals + 1);
                }
            }

            string found;
            if (!values.TryGetValue("Format", out found) || found != format || !values.ContainsKey("Data"))
            {
                throw new SerializationException($"The data are not in the {format} format.");
            }

            return values;
        }

        private static string Required(Dictionary<string, string> values, string key)
        {
            string value;
            if (!values.TryGetValue(key, out value))
            {
                throw new SerializationException($"The data have no {key}.");
            }

            return value;
        }

        private static void Line(StringBuilder text, string key, string value)
        {
            // Newlines in a value become spaces, so a label cannot break the one-line-per-key
            // layout or start a false "Data=" line. A null value is written as empty.
            text.Append(key).Append('=').Append((value ?? string.Empty).Replace('\n', ' ')).Append('\n');
        }

        private static string Number(double value)
        {
            // "R" with the invariant culture writes doubles so that they parse back to the same
            // value, whatever the machine's locale.
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        private static double Number(string value)
        {
            double result;
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                throw new SerializationException($"'{value}' is not a number.");
            }

            return result;
        }

        private static IEnumerable<double> Numbers(string values)
        {
            // Blank entries are skipped, so an empty string gives no numbers and a trailing comma
            // is harmless.
            return values.Split(',').Where(v => v.Trim().Length > 0).Select(Number);
        }
    }
}

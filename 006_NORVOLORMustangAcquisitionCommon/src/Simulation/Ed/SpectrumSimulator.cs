/*
 * Produces random channel numbers and strobe values shaped like a stored reference spectrum. The
 * XML data comes from an embedded resource stream. The Spectrum element matching EnergyRange_keV
 * and ProcessTimeIndex is decoded from base64 into per-channel counts, which become a cumulative
 * distribution. GetSpectrumEvent samples a channel by binary search over that distribution.
 * GetStrobeEvent draws normal values around the element's ZeroChannel, with a sigma derived from
 * its FWHM. Changing either setting reloads the element. Without data, both generators return 0.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Management.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Simulation.Ed
{
    public class SpectrumSimulator
    {
        /// <summary>
        /// Each entry yields its resource stream only when a constructor calls it.
        /// </summary>
        private static readonly Dictionary<SimulatedSpectrum, Func<Stream>> SimulatedSpectra = new Dictionary<SimulatedSpectrum, Func<Stream>>
        {
            { SimulatedSpectrum.MgAlO2_Inclusion, () => Resources.MgAlO2_inclusion_Spectrum },
            { SimulatedSpectrum.Mn, () => Resources.Mn_spectrum },
            { SimulatedSpectrum.Steel, () => Resources.Steel_Spectrum },
            { SimulatedSpectrum.TiN_Inclusion, () => Resources.TiN_inclusion_Spectrum }
        };

        private readonly Random random = new Random();
        private XElement? spectrumData;
        private double[]? spectrumCdf;
        private int energyRange_keV = 20;
        private int processTimeIndex = 1;
        /// <summary>
        /// 255 means no normal value is held over. Stored values are masked to 0..127, so a held
        /// value can never equal the marker.
        /// </summary>
        private byte nextStrobeEvent = 255;
        /// <summary>
        /// Defaults used only until LoadSpectrum replaces them with values from the selected
        /// Spectrum element.
        /// </summary>
        private double strobeMean = 40;
        private double strobeSigma = 6;

        public SpectrumSimulator(SimulatedSpectrum simulatedSpectrum)
        {
            // None leaves spectrumData null, so both generators return 0 and both setters store
            // values without loading anything.
            if (simulatedSpectrum == SimulatedSpectrum.None)
                return;
            if (!SimulatedSpectra.ContainsKey(simulatedSpectrum))
                throw new InvalidOperationException($"Simulated spectrum resource for {simulatedSpectrum} not found");

            Initialize(SimulatedSpectra[simulatedSpectrum]());
        }

        public SpectrumSimulator(string spectrumName)
        {
            if (string.IsNullOrWhiteSpace(spectrumName))
                throw new ArgumentException("The spectrum name must be provided", "spectrumName");

            try
            {
                // GetStream returns null for an unknown name, and LoadSpectrumData then throws.
                // That error, like any other, is replaced by this InvalidOperationException.
                Initialize(Resources.ResourceManager.GetStream(spectrumName, CultureInfo.InvariantCulture));
            }
            catch
            {
                throw new InvalidOperationException("The simulated spectrum specified was not found");
            }
        }

        /// <summary>
        /// Entry i is the running share of the counts in channels 1..i, and entry 0 is 0. For
        /// counts {0,2,3,5}, the total is 10 and the array is {0,0.2,0.5,1.0}.
        /// </summary>
        private void CalculateCumulativeDistributionFunction(int[] spectrum)
        {
            double[] cumulativeSum = new double[spectrum.Length];
            var totalSum = spectrum.Sum();
            cumulativeSum[0] = 0;
            for (int i = 1; i < spectrum.Length; i++)
                cumulativeSum[i] = cumulativeSum[i - 1] + (spectrum[i] / (double)totalSum);

            // Numeric inaccuracies can result in this value not ending up exactly 1
            // so set to cope with the binary search. There was originally a test here
            // to see if it was 1 within a tolerance but that wasn't needed to cope with
            // broken data (all zeroes) or inconsistent data (a total count of 0 but with
            // data for some channels)
            if(cumulativeSum[cumulativeSum.Length - 1] < 1.0)
                cumulativeSum[cumulativeSum.Length - 1] = 1.0d;
            spectrumCdf = cumulativeSum;
        }

        private static double CalculateSigmaFromFWHM(double eVPerChannel, double fullWidthHalfMaximum)
        {
            // 2.35482 is the Gaussian FWHM-to-sigma factor 2·sqrt(2·ln 2). The result is in
            // channels, for example a 120 eV FWHM at 10 eV per channel gives about 5.1.
            return fullWidthHalfMaximum / (eVPerChannel * 2.35482004503d);
        }

        public int EnergyRange_keV
        {
            get { return energyRange_keV; }
            set
            {
                // An unchanged value returns before validation, so no reload happens.
                if (EnergyRange_keV == value)
                    return;
                if (value is not 5 and not 10 and not 20 and not 40)
                    throw new ArgumentException("The EnergyRange_keV must be 5, 10, 20 or 40", "value");
                energyRange_keV = value;
                LoadSpectrum();
            }
        }

        /// <summary>
        /// Retrieve a simulated spectrum event consistent with the simulated spectrum defined and resident.
        /// </summary>
        /// <returns></returns>
        public short GetSpectrumEvent()
        {
            if (spectrumData == null)
                return 0;
            var randomValue = random.NextDouble();
            // A miss returns the complement of the index of the first larger entry. With
            // {0,0.2,0.5,1.0}, the value 0.3 gives channel 2, which is drawn with probability 0.5
            // − 0.2 = 3/10.
            var insertionPoint = Array.BinarySearch(spectrumCdf!, randomValue);
            if (insertionPoint < 0)
                return (short)~insertionPoint;
            else
                return (short)insertionPoint;
        }

        /// <summary>
        /// Retrieve a simulated strobe event consistent with assumption of a normal distribution and the fwhm data in the spectrum.
        /// </summary>
        /// <returns></returns>
        public byte GetStrobeEvent()
        {
            if (spectrumData == null)
                return 0;

            byte retVal;
            if (nextStrobeEvent == 255) // 255 when no gaussian variate is held over from the previous call
            {
                double v1, v2, s;
                // Polar method: points outside the unit disk are rejected, and each accepted point
                // gives two independent standard normal values.
                do
                {
                    v1 = 2.0 * random.NextDouble() - 1.0;
                    v2 = 2.0 * random.NextDouble() - 1.0;
                    s = v1 * v1 + v2 * v2;
                } while (s >= 1.0);
                double multiplier = Math.Sqrt(-2.0 * Math.Log(s) / s);
                double x1 = v1 * multiplier;
                double x2 = v2 * multiplier;
                // Scaled to mean ZeroChannel and the FWHM-derived sigma, then masked to 7 bits.
                // The second value is kept for the next call.
                retVal = (byte)(x1 * strobeSigma + strobeMean);
                retVal &= 127;
                nextStrobeEvent = (byte)(x2 * strobeSigma + strobeMean);
                nextStrobeEvent &= 127;
            }
            else
            {
                // Every second call returns the held value and clears it.
                retVal = (byte)nextStrobeEvent;
                nextStrobeEvent = 255; // Invalidate 
            }
            return retVal;
        }

        private void Initialize(Stream stream)
        {
            // The document must be loaded first, because LoadSpectrum returns early while
            // spectrumData is null.
            LoadSpectrumData(stream);
            LoadSpectrum();
        }

        private void LoadSpectrum()
        {
            if (this.spectrumData == null)
            {
                return;
            }

            // First throws if no element matches both attributes. Setters store their new value
            // before calling this, so the value stays even when loading fails.
            XElement spectrum = this.spectrumData.Elements("Spectrum")
                .Where(el => (int)el.Attribute("FullRange") == EnergyRange_keV && (int)el.Attribute("ProcessTime") == ProcessTimeIndex)
                .First();

            strobeSigma = CalculateSigmaFromFWHM((Double)spectrum.Attribute("eVPerChannel"), (Double)spectrum.Attribute("StrobeFwhm"));
            strobeMean = (Double)spectrum.Attribute("ZeroChannel");
            int numChannels = (int)spectrum.Attribute("NumberOfChannels");

            XElement dataValues = spectrum.Element("Data");
            byte[] rawArray = Convert.FromBase64String(dataValues.Value);
            int[] spectrumData = new int[numChannels];
            // Raw bytes are copied into ints at four bytes per channel in machine byte order. Data
            // longer than NumberOfChannels × 4 bytes makes BlockCopy throw.
            System.Buffer.BlockCopy(rawArray, 0, spectrumData, 0, rawArray.Length);
            CalculateCumulativeDistributionFunction(spectrumData);
        }

        private void LoadSpectrumData(Stream inputStream)
        {
            if (inputStream == null || inputStream.Length == 0)
                throw new ArgumentNullException("inputStream");
            spectrumData = XElement.Load(new StreamReader(inputStream));
        }
        /// <summary>
        /// 1=40us, 2=80us, 3=160us, 4=320us, 5=640us, 6=1280us
        /// </summary>
        public int ProcessTimeIndex
        {
            get { return processTimeIndex; }
            set
            {
                // An unchanged value returns before the range check, so no reload happens.
                if (ProcessTimeIndex == value)
                    return;
                if (value is < 1 or > 6)
                    throw new ArgumentOutOfRangeException("value", "The ProcessTimeIndex must be in the range 1 to 6");
                processTimeIndex = value;
                LoadSpectrum();
            }
        }
    }
}

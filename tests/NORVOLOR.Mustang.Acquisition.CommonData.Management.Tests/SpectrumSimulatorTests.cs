/*
 * Checks that SpectrumSimulator draws channel numbers shaped like the spectrum it has loaded. It
 * also checks that changing the energy range or process time loads a different spectrum, and that
 * strobe events spread around the zero channel. Histogram tallies many draws into a 1024-channel
 * array, and PeakChannel finds the peak channel in that tally. The asserts assume that a photon
 * energy E lands at channel 40 + E / (eV per channel), where eV per channel equals the simulator's
 * EnergyRange_keV value.
 */
using System;
using System.Linq;
using NORVOLOR.Mustang.Acquisition.CommonData.Management.Simulation.Ed;
using Xunit;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Tests
{
    public class SpectrumSimulatorTests
    {
        // The spectra have their zero energy at channel 40; Mn Ka is at 5899 eV.
        private const int ZeroChannel = 40;

        /// <summary>
        /// Any draw outside 0..1023 throws IndexOutOfRangeException, so every test also requires
        /// events to stay inside the array.
        /// </summary>
        private static int[] Histogram(SpectrumSimulator simulator, int events = 100000)
        {
            var counts = new int[1024];
            for (int i = 0; i < events; i++)
            {
                counts[simulator.GetSpectrumEvent()]++;
            }
            return counts;
        }

        private static int PeakChannel(int[] counts)
        {
            // The centroid of the channels around the highest one, which counting noise moves less
            // than it moves the highest channel itself.
            var top = Array.IndexOf(counts, counts.Max());
            // The window runs from 15 channels below the top channel to 15 above it, and is
            // clipped at both ends of the array.
            var window = Enumerable.Range(top - 15, 31).Where(c => c >= 0 && c < counts.Length).ToList();
            // Count-weighted mean channel of the window, rounded. For counts of 100 at channel 333
            // and 100 at channel 335, it returns 334.
            return (int)Math.Round(window.Sum(c => (double)c * counts[c]) / window.Sum(c => (double)counts[c]));
        }

        [Fact]
        public void EventsFollowTheShapeOfTheLoadedSpectrum()
        {
            // With no range set, the default gives 20 eV per channel, as the expected channels
            // below assume.
            var simulator = new SpectrumSimulator(SimulatedSpectrum.Mn);
            var counts = Histogram(simulator);

            // 5899 / 20 is 294 in integer division, so the peak must fall within two channels of
            // 334.
            Assert.InRange(PeakChannel(counts), ZeroChannel + 5899 / 20 - 2, ZeroChannel + 5899 / 20 + 2);
            // No event may fall below zero energy, which is channel 40.
            Assert.Equal(0, counts.Take(ZeroChannel).Sum());
            // Mn Kb at 6490 eV stands well above the background beside it.
            Assert.True(counts[ZeroChannel + 6490 / 20] > 5 * counts[ZeroChannel + 8000 / 20]);
        }

        [Fact]
        public void EnergyRangeAndProcessTimeLoadTheirOwnSpectra()
        {
            // Loading by name at 10 eV per channel puts Mn Ka at 40 + 589 = 629.
            var simulator = new SpectrumSimulator("Mn_spectrum") { EnergyRange_keV = 10 };
            var peak = ZeroChannel + 5899 / 10;
            var broad = Histogram(simulator);
            Assert.InRange(PeakChannel(broad), peak - 2, peak + 2);

            // A different process time loads a narrower peak, so the same number of events stacks
            // higher on the peak channel. The test requires a rise of more than 15 %.
            simulator.ProcessTimeIndex = 6;
            var narrow = Histogram(simulator);
            Assert.True(narrow[peak] > 1.15 * broad[peak], $"{narrow[peak]} vs {broad[peak]}");

            // 15 keV is refused and 7 is out of range. The next two asserts show that a refused
            // set leaves the earlier values in place.
            Assert.Throws<ArgumentException>(() => simulator.EnergyRange_keV = 15);
            Assert.Throws<ArgumentOutOfRangeException>(() => simulator.ProcessTimeIndex = 7);
            Assert.Equal(10, simulator.EnergyRange_keV);
            Assert.Equal(6, simulator.ProcessTimeIndex);
        }

        [Fact]
        public void StrobeEventsSpreadAroundTheZeroChannelWithTheStrobeWidth()
        {
            // 110 eV FWHM at 20 eV per channel is a sigma of 2.3 channels; at 5 eV per channel 9.3.
            var simulator = new SpectrumSimulator(SimulatedSpectrum.Steel);
            // Sigma is FWHM / 2.355. 110 eV gives 46.7 eV, which is 2.3 channels at 20 eV per
            // channel and 9.3 channels at 5 eV per channel.
            AssertStrobe(simulator, 2.3);
            simulator.EnergyRange_keV = 5;
            AssertStrobe(simulator, 9.3);
        }

        private static void AssertStrobe(SpectrumSimulator simulator, double sigma)
        {
            // 20000 draws keep the sampling error of the mean and the spread well inside the
            // tolerances below.
            var events = Enumerable.Range(0, 20000).Select(i => (double)simulator.GetStrobeEvent()).ToList();
            var mean = events.Average();
            // The mean may sit up to one channel below the zero channel, but only half a channel
            // above it.
            Assert.InRange(mean, ZeroChannel - 1, ZeroChannel + 0.5);
            // The population standard deviation must be within ±10 % of the expected sigma.
            Assert.InRange(Math.Sqrt(events.Sum(e => (e - mean) * (e - mean)) / events.Count), sigma * 0.9, sigma * 1.1);
        }

        [Fact]
        public void EachNamedSpectrumLoadsAndNoneOrAnUnknownNameGivesNoEvents()
        {
            foreach (var spectrum in new[] { SimulatedSpectrum.MgAlO2_Inclusion, SimulatedSpectrum.Steel, SimulatedSpectrum.TiN_Inclusion })
            {
                // A single draw is enough here, because a nonzero channel shows a spectrum was
                // loaded, while None yields 0.
                Assert.NotEqual(0, new SpectrumSimulator(spectrum).GetSpectrumEvent());
            }

            var none = new SpectrumSimulator(SimulatedSpectrum.None);
            Assert.Equal(0, none.GetSpectrumEvent());
            Assert.Equal(0, none.GetStrobeEvent());
            // An unknown name throws InvalidOperationException, while a blank name throws
            // ArgumentException before any lookup.
            Assert.Throws<InvalidOperationException>(() => new SpectrumSimulator("Au_spectrum"));
            Assert.Throws<ArgumentException>(() => new SpectrumSimulator(" "));
        }
    }
}

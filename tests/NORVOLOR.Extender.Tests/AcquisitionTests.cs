/*
 * Tests the acquisition servers against the shared instrument. They cover licence checks, where a
 * new spectrum gets its energy scale, and primary-device rules. They also check that one
 * elapsed-time acquisition holds the hardware, that bad map settings are refused, and what a map
 * stopped mid-scan holds. Several tests change hardware or microscope state that the later tests
 * see.
 */
using System;
using System.Linq;
using System.Threading;
using NORVOLOR.Extender.Acquisition;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Acquisition.XSync;
using NORVOLOR.Extender.Data;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Instrument;
using Xunit;

// The tests share the one instrument, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NORVOLOR.Extender.Tests
{
    /// <summary>
    /// The rules the acquisitions rest on: presets, the hardware held by one acquisition at a
    /// time, settings checked at the start, and a stopped scan.
    /// </summary>
    public class AcquisitionTests
    {
        [Fact]
        public void ChordListAndXSyncMapServersRefuseWithoutTheHighSpeedMappingLicence()
        {
            // Both servers are refused as they are created, before any settings are given.
            Assert.Throws<LicenseCheckException>(() => AcquireFactory.CreateEdChordListServer());
            Assert.Throws<LicenseCheckException>(() => AcquireFactory.CreateXSyncEdMapServer());
        }

        [Fact]
        public void NewSpectrumTakesItsEnergyScaleFromTheSettingsUnlessTheRangeIsAutomatic()
        {
            // The detectors get a 20 range that differs from the 10 in the settings, so the test
            // can tell which one the spectrum used.
            foreach (EdDetector detector in Hardware.EdDetectors)
            {
                detector.EnergyRange = 20;
            }

            IEdSpectrumSettings settings = AcquireFactory.CreateEdSpectrumSettings();
            settings.EdSettings.EnergyRange = 10;
            settings.EdSettings.AutoEnergyRange = true;
            IEdSpectrumAcquisitionController controller = AcquireFactory.CreateEdSpectrumServer();
            var spectrum = (EdSpectrum)controller.StartAcquisition(settings);
            controller.StopAcquisition();
            // An earlier energy calibration may have scaled the range by a few percent.
            Assert.InRange(spectrum.ChannelWidth * settings.EdSettings.NumberOfChannels, 19, 21);

            settings.EdSettings.AutoEnergyRange = false;
            spectrum = (EdSpectrum)controller.StartAcquisition(settings);
            controller.StopAcquisition();
            // With automatic range off, the 10 in the settings applies, within the same
            // few-percent calibration margin.
            Assert.InRange(spectrum.ChannelWidth * settings.EdSettings.NumberOfChannels, 9.5, 10.5);
        }

        [Fact]
        public void ThePrimaryDeviceMayBeOneTheCallerEnablesNextButNotAnUnknownOne()
        {
            IEdSettings settings = AcquireFactory.CreateEdSpectrumSettings().EdSettings;
            // Takes the last known device and disables it, so the primary is set to a device that
            // is not yet enabled.
            EdHardwareId second = settings.IsHardwareEnabled.Keys.Last();
            settings.EnableDevice(second, false);

            settings.PrimaryHardwareId = second;
            settings.EnableDevice(second, true);

            Assert.Equal(second, settings.PrimaryHardwareId);
            // The enabled list starts with the primary device.
            Assert.Equal(second, EdHardware.Enabled(settings).Select(EdHardware.Id).First());
            // An id that is not among the known devices is refused at once.
            Assert.Throws<InvalidOperationException>(() => settings.PrimaryHardwareId = new EdHardwareId("EDS9", "EDS9"));
        }

        [Fact]
        public void ElapsedTimeSpectrumEndsAtItsRealTimeAndHoldsTheHardwareUntilThen()
        {
            IEdSpectrumSettings settings = AcquireFactory.CreateEdSpectrumSettings();
            settings.EdSettings.AcquisitionMode = EdAcquireMode.ElapsedTime;
            // An elapsed-time acquisition of 0.2 seconds.
            settings.EdSettings.AcquisitionTime = TimeSpan.FromSeconds(0.2);
            IEdSpectrumAcquisitionController controller = AcquireFactory.CreateEdSpectrumServer();
            var finished = new ManualResetEventSlim();
            AcquisitionFinishedEventArgs<IEdSpectrum> result = null;
            controller.ExperimentFinished += (s, e) => { result = e; finished.Set(); };

            IEdSpectrum spectrum = controller.StartAcquisition(settings);
            // While the first acquisition runs, a second server cannot get the hardware and fails
            // to start.
            Assert.Throws<AcquisitionStartException>(() => AcquireFactory.CreateEdSpectrumServer().StartAcquisition(settings));
            Assert.True(finished.Wait(TimeSpan.FromSeconds(30)));

            Assert.True(result.Success);
            Assert.Same(spectrum, result.Value);
            // Real time matches the 0.2 s preset to nine digits. Live time is smaller, so the
            // spectrum reports a dead time.
            Assert.Equal(0.2, spectrum.RealTimeSeconds, 9);
            Assert.True(spectrum.LiveTimeSeconds < spectrum.RealTimeSeconds);
            // After the finish the hardware is free again, so the same controller can restart.
            // Stopping it at once releases the hardware for later tests.
            controller.StartAcquisition(settings);
            controller.StopAcquisition();
        }

        [Fact]
        public void MapSettingsOutsideTheCapabilitiesOrWithoutAChordListAreRefused()
        {
            IXSyncEdMapSettings settings = AcquireFactory.CreateXSyncEdMapSettings();
            IXSyncEdMapAcquisitionController controller = new XSyncEdMapAcquisitionController();
            // Default map settings have no chord list, and the error message names it.
            var error = Assert.Throws<InvalidSettingsException>(() => controller.StartAcquisition(settings));
            Assert.Contains("chord list", error.Message);

            settings.XSyncSettings.AcquisitionRegion.CreateChordListRegion(new ChordList(new[] { new Chord(0, 0, 10) }, 0.01));
            // With a chord list in place, a process time of 7 is the remaining fault, and the
            // message quotes the value.
            settings.EdSettings.ProcessTime = 7;
            error = Assert.Throws<InvalidSettingsException>(() => controller.StartAcquisition(settings));
            Assert.Contains("process time 7", error.Message);
        }

        [Fact]
        public void StoppedMapEndsWithTheLinesScannedSoFar()
        {
            // A 1 ms dwell keeps each 20-pixel line short, so enough lines arrive quickly for the
            // test to stop the scan.
            Hardware.Microscope.PixelDwellTime = TimeSpan.FromMilliseconds(1);
            IXSyncEdMapSettings settings = AcquireFactory.CreateXSyncEdMapSettings();
            settings.XSyncSettings.AcquisitionRegion.CreateChordListRegion(new ChordList(Enumerable.Range(0, 100).Select(y => new Chord(0, y, 20)), 0.01));
            IXSyncEdMapAcquisitionController controller = new XSyncEdMapAcquisitionController();
            int lines = 0;
            AcquisitionFinishedEventArgs<IEdMapAcquisitionData> result = null;
            // Subscribes before the first line arrives, counting every DataChanged event across
            // threads.
            controller.ExperimentStarting += (s, e) => e.Value.EdMap.DataChanged += (m, c) => Interlocked.Increment(ref lines);
            controller.ExperimentFinished += (s, e) => result = e;

            IEdMapAcquisitionData data = controller.StartAcquisition(settings);
            Assert.True(SpinWait.SpinUntil(() => lines >= 4, TimeSpan.FromSeconds(30)));
            controller.StopAcquisition();

            Assert.True(result.Success);
            // The checks expect two DataChanged events per scanned line, so all 100 lines would
            // give 200. An even count from 4 to 199 means the scan stopped between lines and
            // before the end.
            Assert.InRange(lines, 4, 199);
            Assert.Equal(0, lines % 2);
            var lastLine = ((IEdSpectrumExtraction)data.EdMap).GetCorrectedPixelSpectra(new ChordList(new[] { new Chord(0, 99, 20) }, 0.01));
            Assert.All(lastLine, p => Assert.Equal(0, p.RealTime));
            controller.Delete(data.EdMap);
            // After Delete the map is disposed and refuses further extraction.
            Assert.Throws<ObjectDisposedException>(() => ((IEdSpectrumExtraction)data.EdMap).GetCorrectedPixelSpectra(new ChordList(new[] { new Chord(0, 0, 1) }, 0.01)));
        }
    }
}

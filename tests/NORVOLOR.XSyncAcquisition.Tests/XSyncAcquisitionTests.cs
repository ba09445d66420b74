/*
 * Tests XSyncAcquisition, whose EDS calls return true or false and record why a call was refused;
 * EDS_GetLastError reads that reason back as a number and a message. The public constructor is
 * tested only for its licence refusal. The other tests use the internal constructors, with
 * settings, spectrum server, map controller and detector controls taken from AcquireFactory.
 * Effects are read through the settings objects, the Hardware object and the controllers' events,
 * and the tests wait with SpinWait or events for work that completes later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NORVOLOR.Extender;
using NORVOLOR.Extender.Acquisition;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Acquisition.XSync;
using NORVOLOR.Extender.Data;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Instrument;
using NORVOLOR.XSyncAcquisition.Properties;
using Xunit;

// The tests share the one instrument, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NORVOLOR.XSyncAcquisition.Tests
{
    /// <summary>
    /// The IXSyncAcquisition operations, behind the licence check through the internal
    /// constructors, with real objects from AcquireFactory on the instrument stand-in.
    /// </summary>
    public class XSyncAcquisitionTests
    {
        /// <summary>
        /// An acquisition with the device maps the public constructor builds ("EDS1", "EDS2"),
        /// the monitor and the detector controls.
        /// </summary>
        private static XSyncAcquisition WithDevices(IXSyncEdMapSettings settings)
        {
            // The key is the part of each device id after the first underscore, so
            // "Simulated_EDS1" becomes "EDS1". Without an underscore, IndexOf gives -1 and the
            // whole id is kept. Two ids with the same short part would make ToDictionary throw.
            var deviceIdMap = settings.EdSettings.IsHardwareEnabled.Keys.ToDictionary(id => id.EdDeviceId.Substring(id.EdDeviceId.IndexOf('_') + 1));
            // The reverse map runs from the full id back to the short name, so the constructor can
            // translate in both directions.
            var hardwareIdMap = deviceIdMap.ToDictionary(p => p.Value, p => p.Key);
            return new XSyncAcquisition(settings, deviceIdMap, hardwareIdMap, AcquireFactory.CreateMonitorControl(), AcquireFactory.CreateEdDetectorControl());
        }

        private static int LastError(XSyncAcquisition acquisition, out string message)
        {
            message = null;
            // The message starts as null so that a call which leaves it untouched stays visible:
            // with no earlier refusal the result is code 0 and a null message.
            return acquisition.EDS_GetLastError(ref message);
        }

        [Fact]
        public void PublicConstructorRefusesWithoutTheHighSpeedMappingLicence()
        {
            // The public constructor runs the licence check, which throws here.
            Assert.Throws<LicenseCheckException>(() => new XSyncAcquisition());
        }

        [Fact]
        public void EnergyRangeProcessTimeAndChannelsAreOfferedAndSetWithinTheCapabilities()
        {
            IXSyncEdMapSettings settings = AcquireFactory.CreateXSyncEdMapSettings();
            var acquisition = new XSyncAcquisition(settings);

            // Each option is a fixed list. A set call accepts only a listed value and otherwise
            // returns false, and the EdSettings checks show that a refused value does not
            // overwrite the last accepted one.
            Assert.Equal(new[] { 5, 10, 20, 40 }, acquisition.EDS_GetEnergyRangeOptions());
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, acquisition.EDS_GetProcessTimeOptions());
            Assert.Equal(new[] { 1024, 2048, 4096 }, acquisition.EDS_GetNumberOfChannelsOptions());

            Assert.True(acquisition.EDS_SetEnergyRange(10));
            Assert.True(acquisition.EDS_SetProcessTime(5));
            Assert.True(acquisition.EDS_SetNumberOfChannels(4096));
            Assert.False(acquisition.EDS_SetEnergyRange(15));
            Assert.False(acquisition.EDS_SetProcessTime(7));
            Assert.False(acquisition.EDS_SetNumberOfChannels(512));
            Assert.Equal(10, settings.EdSettings.EnergyRange);
            Assert.Equal(5, settings.EdSettings.ProcessTime);
            Assert.Equal(4096, settings.EdSettings.NumberOfChannels);
        }

        [Fact]
        public void AcquisitionTimeAndModeAreSetAndModesOtherThanElapsedAndLiveAreRefused()
        {
            IXSyncEdMapSettings settings = AcquireFactory.CreateXSyncEdMapSettings();
            var acquisition = new XSyncAcquisition(settings);

            Assert.True(acquisition.EDS_SetAcquisitionTime(2.5));
            // Seconds as a double become a TimeSpan, so 2.5 gives 2.5 s.
            Assert.Equal(TimeSpan.FromSeconds(2.5), settings.EdSettings.AcquisitionTime);

            // Mode 1 maps to EdAcquireMode.ElapsedTime and mode 2 is accepted too. Mode 3 throws
            // ArgumentException instead of returning false, and the mode stays at 2.
            acquisition.EDS_SetAcquisitionMode(1);
            Assert.Equal(EdAcquireMode.ElapsedTime, settings.EdSettings.AcquisitionMode);
            Assert.Equal(1, acquisition.EDS_GetAcquisitionMode());
            acquisition.EDS_SetAcquisitionMode(2);
            Assert.Equal(2, acquisition.EDS_GetAcquisitionMode());
            Assert.Throws<ArgumentException>(() => acquisition.EDS_SetAcquisitionMode(3));
            Assert.Equal(2, acquisition.EDS_GetAcquisitionMode());
        }

        [Fact]
        public void DevicesAreListedByShortIdsAndThePrimaryFollowsTheEnabledDevices()
        {
            IXSyncEdMapSettings settings = AcquireFactory.CreateXSyncEdMapSettings();
            XSyncAcquisition acquisition = WithDevices(settings);

            // The devices are listed by short id, and EDS1 is primary until another is chosen.
            Assert.Equal(new[] { "EDS1", "EDS2" }, acquisition.EDS_AvailableDevices());
            Assert.Equal("EDS1", acquisition.EDS_GetPrimaryDevice());
            Assert.True(acquisition.EDS_SetPrimaryDevice("EDS2"));
            Assert.Equal("EDS2", acquisition.EDS_GetPrimaryDevice());

            // Disabling the primary device hands its role on; the last enabled device stays on.
            Assert.True(acquisition.EDS_EnableDevice("EDS2", false));
            Assert.False(acquisition.EDS_IsDeviceEnabled("EDS2"));
            Assert.Equal("EDS1", acquisition.EDS_GetPrimaryDevice());
            // Refused because EDS1 is the only enabled device left, so it stays enabled.
            Assert.False(acquisition.EDS_EnableDevice("EDS1", false));
            Assert.True(acquisition.EDS_IsDeviceEnabled("EDS1"));

            // An unknown device is not found.
            Assert.False(acquisition.EDS_IsDeviceEnabled("EDS9"));
            // An unknown device id records code 8 with the DetectorNotFound resource text.
            Assert.Equal(8, LastError(acquisition, out string message));
            Assert.Equal(Resources.DetectorNotFound, message);
        }

        [Fact]
        public void SpectrumIsAcquiredForItsLiveTimeAndReadWithItsTimes()
        {
            IXSyncEdMapSettings mapSettings = AcquireFactory.CreateXSyncEdMapSettings();
            IEdSpectrumAcquisitionController controller = AcquireFactory.CreateEdSpectrumServer();
            // This constructor also takes the spectrum settings and the controller, and that
            // controller's ExperimentFinished event tells the test when the acquisition has ended.
            var acquisition = new XSyncAcquisition(mapSettings, AcquireFactory.CreateEdSpectrumSettings(), controller);
            var finished = new ManualResetEventSlim();
            controller.ExperimentFinished += (s, e) => finished.Set();
            // 0.3 s in mode 2, with 20 keV spread over 2048 channels, so each channel is 20/2048 ≈
            // 0.00977 keV wide.
            acquisition.EDS_SetAcquisitionTime(0.3);
            acquisition.EDS_SetAcquisitionMode(2);
            acquisition.EDS_SetEnergyRange(20);
            acquisition.EDS_SetNumberOfChannels(2048);

            Assert.True(acquisition.EDS_IsEdHardwareReady());
            Assert.True(acquisition.EDS_StartSpectrumAcquisition());
            Assert.True(acquisition.EDS_IsAcquiring());
            // While acquiring, a second spectrum start and a spectrum-image start are both refused
            // with code 6.
            Assert.False(acquisition.EDS_StartSpectrumAcquisition());
            Assert.Equal(6, LastError(acquisition, out _));
            Assert.False(acquisition.EDS_StartSIAcquisition(1));
            Assert.Equal(6, LastError(acquisition, out _));
            Assert.True(finished.Wait(TimeSpan.FromSeconds(10)));

            var data = new int[2048];
            double realTime = 0, liveTime = 0, zero = 0;
            Assert.True(acquisition.EDS_GetSpectrumData(ref data, ref realTime, ref liveTime, ref zero));
            // The live time matches the requested 0.3 s to six decimal places, and the real time
            // is longer than that.
            Assert.Equal(0.3, liveTime, 6);
            Assert.True(realTime > liveTime, "the devices' dead time makes the real time longer");
            Assert.True(data.Sum() > 100);

            // The strongest line of the steel sample is Fe K-alpha at 6.40 keV.
            int peak = Array.IndexOf(data, data.Max());
            // The energy of a channel is zero plus channel × 20/2048 keV. For example, a peak at
            // channel 655 sits 6.396 keV above zero.
            Assert.InRange(zero + peak * 20.0 / 2048, 6.3, 6.5);

            // Stopping after the acquisition has finished still returns true, and afterwards
            // nothing is acquiring.
            Assert.True(acquisition.EDS_StopAcquisition());
            Assert.False(acquisition.EDS_IsAcquiring());
        }

        [Fact]
        public void SpectrumImageSpectraAreReadBackInPixelOrder()
        {
            const int NumberOfSpectra = 5000;
            // A 1000-tick (0.1 ms) pixel dwell time lets 5000 spectra finish within the waits
            // below.
            Hardware.Microscope.PixelDwellTime = TimeSpan.FromTicks(1000);
            IXSyncEdMapSettings mapSettings = AcquireFactory.CreateXSyncEdMapSettings();
            IXSyncEdMapAcquisitionController mapController = new XSyncEdMapAcquisitionController();
            var acquisition = new XSyncAcquisition(mapSettings, AcquireFactory.CreateEdSpectrumSettings(), AcquireFactory.CreateEdSpectrumServer(), mapController);
            IEdMap map = null;
            // The map controller's ExperimentStarting event supplies the IEdMap, which is used
            // afterwards to compute the expected pixel spectra.
            mapController.ExperimentStarting += (s, e) => map = e.Value.EdMap;
            acquisition.EDS_SetNumberOfChannels(1024);

            // A count of zero spectra is refused, and once mapping has started a single-spectrum
            // start is refused too.
            Assert.False(acquisition.EDS_StartSIAcquisition(0));
            Assert.True(acquisition.EDS_StartSIAcquisition(NumberOfSpectra));
            Assert.False(acquisition.EDS_StartSpectrumAcquisition());
            int last = -1;
            // EDS_IsAcquiring(ref last) also reports the index of the last spectrum, and the test
            // waits until it reaches 2999 before reading the first 3000.
            Assert.True(SpinWait.SpinUntil(() => acquisition.EDS_IsAcquiring(ref last) && last >= 2999, TimeSpan.FromSeconds(30)));

            var data = new int[NumberOfSpectra * 1024];
            var liveTimes = new double[NumberOfSpectra];
            var realTimes = new double[NumberOfSpectra];
            var batch = new int[3000 * 1024];
            double zero = 0;
            // The index range is inclusive: 0 to 2999 is 3000 spectra of 1024 channels, which
            // fills batch exactly, with one live time and one real time per spectrum.
            Assert.True(acquisition.EDS_GetSIAcquisitionData(0, 2999, ref batch, ref liveTimes, ref realTimes, ref zero));
            Array.Copy(batch, data, batch.Length);
            var liveTimes2 = new double[2000];
            var realTimes2 = new double[2000];
            // Asking again for 0 to 1999, already delivered, is refused, while the following range
            // 3000 to 4999 with the same arrays is accepted.
            Assert.False(acquisition.EDS_GetSIAcquisitionData(0, 1999, ref batch, ref liveTimes2, ref realTimes2, ref zero));
            Assert.True(acquisition.EDS_GetSIAcquisitionData(3000, 4999, ref batch, ref liveTimes2, ref realTimes2, ref zero));
            // Only the first 2000 × 1024 values of batch are copied, the spectra 3000 to 4999,
            // placed right after the first 3000 spectra.
            Array.Copy(batch, 0, data, 3000 * 1024, 2000 * 1024);
            Assert.True(SpinWait.SpinUntil(() => !acquisition.EDS_IsAcquiring(ref last), TimeSpan.FromSeconds(30)));
            // At the end last is 4999, the index of the final spectrum.
            Assert.Equal(NumberOfSpectra - 1, last);

            // Spectrum i is pixel i of the 4096-wide chord list, as the map holds it.
            var chords = new ChordList(new[] { new Chord(0, 0, 4096), new Chord(0, 1, 904) }, 1.0 / 4096);
            // The map's corrected spectra over these chords are compared one by one with the data
            // read back, spectrum i against pixel i.
            var expected = ((IEdSpectrumExtraction)map).GetCorrectedPixelSpectra(chords).ToList();
            var pixel = new int[1024];
            for (int i = 0; i < NumberOfSpectra; i++)
            {
                expected[i].CopyTo(0, pixel, 0, 1024);
                Assert.Equal(pixel, data.Skip(i * 1024).Take(1024));
            }

            Assert.True(data.Sum() > 0);
            // The last live time of the second read belongs to spectrum 4999.
            Assert.Equal(expected[4999].LiveTime, liveTimes2[1999]);
            Assert.True(realTimes[0] > liveTimes[0]);
        }

        [Fact]
        public void CountRateAndDeadTimeComeFromTheMonitorUnderTheFullDeviceId()
        {
            XSyncAcquisition acquisition = WithDevices(AcquireFactory.CreateXSyncEdMapSettings());
            EdDetector detector = Hardware.EdDetectors[0];

            // The count rate is the detector's OutputCountRate rounded to an int, and the dead
            // time is its DeadTimePercent, both looked up by the short id EDS1.
            Assert.Equal((int)Math.Round(detector.OutputCountRate), acquisition.EDS_GetCountRate("EDS1"));
            Assert.True(acquisition.EDS_GetCountRate("EDS1") > 0);
            Assert.Equal(detector.DeadTimePercent, acquisition.EDS_GetDeadTime("EDS1"));
            Assert.InRange(acquisition.EDS_GetDeadTime("EDS1"), 0.1, 99.9);
            // The full hardware id is not accepted: the count rate is 0 and code 8 is recorded.
            Assert.Equal(0, acquisition.EDS_GetCountRate("Simulated_EDS1"));
            Assert.Equal(8, LastError(acquisition, out _));
        }

        [Fact]
        public void DetectorsAreInsertedAndRetractedOnlyByAMotorisedSlide()
        {
            XSyncAcquisition acquisition = WithDevices(AcquireFactory.CreateXSyncEdMapSettings());

            // EDS1 can be inserted and retracted, while EDS2 reports itself inserted but cannot be
            // moved.
            Assert.True(acquisition.EDS_GetDetectorIsInsertable("EDS1"));
            Assert.False(acquisition.EDS_GetDetectorIsInsertable("EDS2"));
            Assert.True(acquisition.EDS_GetDetectorIsInserted("EDS1"));

            // Retracting twice is accepted, but inserting while the slide is still driving out is
            // refused with code 9, and the message names the DrivingOut state.
            Assert.True(acquisition.EDS_SetDetectorIsInserted("EDS1", false));
            Assert.True(acquisition.EDS_SetDetectorIsInserted("EDS1", false));
            Assert.False(acquisition.EDS_SetDetectorIsInserted("EDS1", true));
            Assert.Equal(9, LastError(acquisition, out string message));
            Assert.Contains("DrivingOut", message);
            // The spin retries the insert until the detector reads as retracted and the insert is
            // accepted, then the next wait sees it inserted.
            Assert.True(SpinWait.SpinUntil(() => !acquisition.EDS_GetDetectorIsInserted("EDS1") && acquisition.EDS_SetDetectorIsInserted("EDS1", true), TimeSpan.FromSeconds(30)), "driven out, then in");
            Assert.True(SpinWait.SpinUntil(() => acquisition.EDS_GetDetectorIsInserted("EDS1"), TimeSpan.FromSeconds(30)), "inserted again");

            Assert.True(acquisition.EDS_GetDetectorIsInserted("EDS2"));
            // Any move of EDS2 is refused with code 9, and the message says there is no slide
            // motor.
            Assert.False(acquisition.EDS_SetDetectorIsInserted("EDS2", false));
            Assert.Equal(9, LastError(acquisition, out message));
            Assert.Contains("no slide motor", message);
        }

        [Fact]
        public void LastErrorKeepsTheReasonOfTheLastRefusedCall()
        {
            IXSyncEdMapSettings mapSettings = AcquireFactory.CreateXSyncEdMapSettings();
            var acquisition = new XSyncAcquisition(mapSettings, AcquireFactory.CreateEdSpectrumSettings(), AcquireFactory.CreateEdSpectrumServer());
            Assert.Equal(0, LastError(acquisition, out string message));
            Assert.Null(message);

            Assert.False(acquisition.EDS_SetEnergyRange(15));
            Assert.Equal(2, LastError(acquisition, out message));
            Assert.Equal(Resources.InvalidEnergyRange, message);
            // A successful call does not clear the error, which stays 2 from the refused energy
            // range.
            Assert.True(acquisition.EDS_SetEnergyRange(20));
            Assert.Equal(2, LastError(acquisition, out _));

            // Settings the hardware refuses at the start are reported as such.
            acquisition.EDS_SetAcquisitionTime(0);
            Assert.False(acquisition.EDS_StartSpectrumAcquisition());
            Assert.Equal(3, LastError(acquisition, out message));
            Assert.Equal(Resources.InvalidSpectrumAcquisitionSettings, message);
            // The refused start leaves nothing acquiring.
            Assert.False(acquisition.EDS_IsAcquiring());
        }
    }
}

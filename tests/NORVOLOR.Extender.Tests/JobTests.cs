/*
 * These tests drive each acquisition controller through its API and check what it returns. Each
 * test builds settings through AcquireFactory, starts a controller and then waits on its
 * ExperimentFinished or processing-completion event. Every wait is bounded, usually to 30 seconds,
 * and a timeout fails the assert rather than hanging the run. Some tests then run a
 * ProcessingFactory processor on the acquired data. The detector tests drive shutter and thermal
 * control directly. The tests share the instrument's beam and detector state, so a test that
 * closes the shutter reopens it before it ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using NORVOLOR.Extender.Acquisition;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Acquisition.Image;
using NORVOLOR.Extender.Acquisition.XSync;
using NORVOLOR.Extender.Data;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Data.Image;
using NORVOLOR.Extender.Data.Region;
using NORVOLOR.Extender.DetectorControl;
using NORVOLOR.Extender.Processing;
using NORVOLOR.Extender.Processing.Ed;
using NORVOLOR.Extender.Processing.Quant;
using Xunit;

namespace NORVOLOR.Extender.Tests
{
    /// <summary>
    /// The harness's acquisition windows, each through the API as the window calls it. The
    /// stand-in's sample has a TiN inclusion of radius 0.08 at (0.25, 0.25) of the field.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// One field pixel is 1/64 of the field width. A rectangle 0.5 wide is therefore 32 pixels
        /// across and one 0.25 wide is 16, and the inclusion's centre at 0.25 falls on pixel 16.
        /// </summary>
        private const double PixelSize = 1.0 / 64;

        [Fact]
        public void QueuedSpectraRunOneAfterAnotherAndAResumedOneAddsTime()
        {
            IEdSpectrumSettings settings = AcquireFactory.CreateEdSpectrumSettings();
            settings.EdSettings.AcquisitionMode = EdAcquireMode.RealTime;
            settings.EdSettings.AcquisitionTime = TimeSpan.FromSeconds(0.2);
            IEdSpectrumAcquisitionController controller = AcquireFactory.CreateEdSpectrumServer();
            var finished = new List<IEdSpectrum>();
            // The list is locked because the handler adds to it while the test thread reads Count
            // and compares its contents.
            controller.ExperimentFinished += (s, e) => { lock (finished) { finished.Add(e.Value); } };

            // Both StartAcquisition calls below are made between Begin and EndMultipleAcquisition.
            // The asserts expect the two spectra to finish in the order they were started.
            controller.BeginMultipleAcquisition();
            IEdSpectrum first = controller.StartAcquisition(settings);
            IEdSpectrum second = controller.StartAcquisition(settings);
            int changes = 0;
            // The handler is attached after the second spectrum is queued, so it counts only the
            // updates that spectrum raises while it acquires.
            second.PropertyChanged += (s, e) => Interlocked.Increment(ref changes);
            Assert.True(controller.IsAcquiring);
            // SpinUntil returns false on timeout, so a controller that never goes idle fails here
            // rather than blocking the test.
            Assert.True(SpinWait.SpinUntil(() => !controller.IsAcquiring, TimeSpan.FromSeconds(30)));
            controller.EndMultipleAcquisition();

            Assert.Equal(new[] { first, second }, finished);
            Assert.True(changes > 0);
            settings.EdSettings.AcquisitionTime = TimeSpan.FromSeconds(0.4);
            // The first spectrum is resumed with the time raised from 0.2 to 0.4 seconds. Its
            // third ExperimentFinished is awaited next.
            controller.ResumeAcquisition(settings, first);
            Assert.True(SpinWait.SpinUntil(() => finished.Count == 3, TimeSpan.FromSeconds(30)));
            // The real time ends at 0.4, the new setting, not 0.2 + 0.4. The resume therefore runs
            // on until the spectrum reaches the new total.
            Assert.Equal(0.4, first.RealTimeSeconds, 6);
        }

        [Fact]
        public void BackscatterImageShowsTheInclusionDarkerAndSavesAndLoads()
        {
            IImageAcquisitionSettings settings = AcquireFactory.CreateImageSettings();
            IImageAcquisitionController controller = AcquireFactory.CreateImageServer();
            // Every input source is disabled before BSE is enabled, so StartAcquisition returns
            // exactly one image, which Single() requires.
            settings.ImageSettings.InputSources.ToList().ForEach(i => settings.ImageSettings.EnableInputSource(i.Key, false));
            settings.ImageSettings.EnableInputSource(ImageInputSources.BSE, true);
            settings.ImageSettings.DwellTimeMicroSeconds = 40;
            // The rectangle from 0 to 0.5 gives a 32 by 32 image whose pixel (16, 16) is the
            // inclusion's centre. The inclusion's radius of 0.08 is about 5 pixels.
            settings.ScanSettings.AcquisitionRegion.CreateRectangleRegion(new System.Windows.Rect(0, 0, 0.5, 0.5), PixelSize);
            var finished = new ManualResetEventSlim();
            controller.ExperimentFinished += (s, e) => finished.Set();

            IElectronImage image = controller.StartAcquisition(settings).Single();
            Assert.True(finished.Wait(TimeSpan.FromSeconds(30)));

            // block averages a 4 by 4 patch whose top-left pixel is (x, y): i % 4 gives the column
            // offset and i / 4 the row offset. For example, block(14, 14) covers pixels 14 to 17
            // in each axis, inside the inclusion.
            Func<int, int, double> block = (x, y) => Enumerable.Range(0, 16).Average(i => image.GetData(new Point(x + (i % 4), y + (i / 4))));
            // block(26, 3) covers pixels 26 to 29 by 3 to 6, about 16 pixels from the centre. The
            // inclusion must read between 0.04 and 0.08 darker than that patch.
            Assert.InRange(block(14, 14) - block(26, 3), -0.08, -0.04);
            IElectronImage loaded = DataFactory.LoadElectronImage(image.Save());
            Assert.Equal(image.GetData(new Point(16, 16)), loaded.GetData(new Point(16, 16)));
            // The 32-pixel-wide image has columns 0 to 31, so column 32 is one past the end.
            Assert.Throws<ArgumentOutOfRangeException>(() => image.GetData(new Point(32, 0)));
        }

        [Fact]
        public void WindowIntegralMapShowsTitaniumInTheInclusion()
        {
            IEdMapSettings settings = AcquireFactory.CreateEdMapSettings();
            // Starting at 0.125 with width 0.25, the rectangle spans field pixels 8 to 23 on each
            // axis. That range contains the inclusion's centre pixel 16 and both sampling blocks
            // below.
            settings.ScanSettings.AcquisitionRegion.CreateRectangleRegion(new System.Windows.Rect(0.125, 0.125, 0.25, 0.25), PixelSize);
            // A 5 ms dwell per pixel bounds the live time read back at the end, which must lie
            // between 1 and 5 ms.
            settings.EdSettings.AcquisitionTime = TimeSpan.FromMilliseconds(5);
            IEdMapAcquisitionController controller = AcquireFactory.CreateEdMapServer();
            var finished = new ManualResetEventSlim();
            controller.ExperimentFinished += (s, e) => finished.Set();
            Assert.True(settings.Validate().IsValid);
            IEdMapAcquisitionData data = controller.StartAcquisition(settings);
            Assert.True(finished.Wait(TimeSpan.FromSeconds(30)));
            // Marking Ti (22) and Fe (26) identified decides which window images the processor
            // makes. The asserts below read images[0] as titanium.
            data.EdMap.SetIdentifiedElements(new[] { 22, 26 }, true);
            IEdMapWindowIntegralProcessor processor = ProcessingFactory.CreateEdMapWindowIntegralProcessor();
            var completed = new ManualResetEventSlim();
            // The processor reports completion as a ProgressChanged state, not as a separate
            // event.
            processor.ProgressChanged += (s, e) => { if (e.State == ProcessingProgressState.Completed) { completed.Set(); } };

            IReadOnlyList<IEdMapImage> images = processor.StartProcessing(data, ProcessingFactory.CreateEdMapWindowIntegralSettings());
            Assert.True(completed.Wait(TimeSpan.FromSeconds(30)));

            // The buffer holds one float per image pixel, stored row-major, so pixel (x, y) is at
            // y * Width + x, as at reads it.
            var titanium = new float[images[0].Width * images[0].Height];
            images[0].GetData(titanium);
            Func<int, int, float> at = (x, y) => titanium[(y * images[0].Width) + x];
            // inside averages pixels 14 to 17 on both axes around the centre. outside averages x
            // 21 to 22 and y 8 to 11, about 8 pixels away and beyond the radius.
            double inside = Enumerable.Range(14, 4).SelectMany(y => Enumerable.Range(14, 4).Select(x => at(x, y))).Average();
            double outside = Enumerable.Range(8, 4).SelectMany(y => Enumerable.Range(21, 2).Select(x => at(x, y))).Average();
            Assert.Equal("Ti Ka", images[0].Label);
            Assert.True(inside > 5 * outside);
            var liveTimes = new float[titanium.Length];
            // The live times are fetched at the image's bin factor so that the array lines up
            // pixel for pixel with the titanium image.
            data.EdMap.GetLiveTimes(images[0].BinFactor, liveTimes);
            Assert.InRange(liveTimes[(16 * images[0].Width) + 16], 0.001, 0.005);
        }

        [Fact]
        public void FlsLineProfileRisesOverTheInclusion()
        {
            IEdLinescanSettings settings = AcquireFactory.CreateEdLinescanSettings();
            // The line runs from x 0.05 to 0.45 at y 0.25 with 21 points, which puts point i at x
            // = 0.05 + 0.02i. Points 8 to 12 (x 0.21 to 0.29) lie inside the inclusion and points
            // 0 to 2 (x 0.05 to 0.09) lie outside it.
            settings.ScanSettings.CreateLinescanRegion(0.05, 0.25, 0.45, 0.25, 21, 0.01, LineDefinitionMode.LengthAndArea);
            // A 40 ms dwell per point is checked later as 40000 microseconds on the profile.
            settings.EdSettings.AcquisitionTime = TimeSpan.FromMilliseconds(40);
            IEdLinescanAcquisitionController controller = AcquireFactory.CreateEdLinescanServer();
            var finished = new ManualResetEventSlim();
            controller.ExperimentFinished += (s, e) => finished.Set();
            IEdLinescanAcquisitionData data = controller.StartAcquisition(settings);
            Assert.True(finished.Wait(TimeSpan.FromSeconds(30)));
            data.EdLine.SetIdentifiedElements(new[] { 22, 26 }, true);
            IEdLineFLSProcessor processor = ProcessingFactory.CreateEdLineFLSProcessor();
            var completed = new ManualResetEventSlim();
            processor.ProcessingComplete += (s, e) => completed.Set();

            IReadOnlyList<IEdLinescan> profiles = processor.StartProcessing(data, ProcessingFactory.CreateEdMapFLSSettings());
            Assert.True(completed.Wait(TimeSpan.FromSeconds(30)));

            // The profiles are read in the order the elements were marked: titanium first, then
            // iron.
            float[] titanium = profiles[0].GetDataValues();
            float[] iron = profiles[1].GetDataValues();
            // The + 1 keeps the assert meaningful when the titanium level off the inclusion is
            // zero. Iron must fall over the inclusion by more than half.
            Assert.True(titanium.Skip(8).Take(5).Average() > 5 * titanium.Take(3).Average() + 1);
            Assert.True(iron.Take(3).Average() > 2 * iron.Skip(8).Take(5).Average());
            Assert.Equal(40000, profiles[0].DwellTimePerPixelMicroseconds, 6);
        }

        [Fact]
        public void ChordListPixelsAreEachIdentifiedAndQuantified()
        {
            IEdChordListSettings settings = AcquireFactory.CreateEdChordListSettings();
            // Two single-pixel chord lists are given, at (32, 32) and (40, 32). Each list should
            // yield one processed pixel, tagged with the list's index as ChordListId.
            settings.ChordLists = new[] { new ChordList(new[] { new Chord(32, 32, 1) }, PixelSize), new ChordList(new[] { new Chord(40, 32, 1) }, PixelSize) };
            settings.EdSettings.AcquisitionTime = TimeSpan.FromSeconds(0.5);
            IEdChordListAcquisitionController controller = new EdChordListAcquisitionController();
            var pixels = new List<IPixelSEMQuantStatus>();
            AcquisitionFinishedEventArgs finished = null;
            // PixelProcessed delivers each pixel's quantification as it is done, ahead of
            // ExperimentFinished.
            controller.PixelProcessed += (s, e) => pixels.Add(e.Value);
            controller.ExperimentFinished += (s, e) => finished = e;

            Assert.True(settings.Validate().IsValid);
            controller.StartAcquisition(settings);
            Assert.True(SpinWait.SpinUntil(() => finished != null, TimeSpan.FromSeconds(30)));

            Assert.True(finished.Success);
            Assert.Equal(new[] { 0, 1 }, pixels.Select(p => p.ChordListId));
            Assert.Equal(new[] { 32, 40 }, pixels.Select(p => p.PixelX));
            // Each pixel's results total 100 weight percent and have iron as the largest element,
            // while its status still reads Pending.
            Assert.All(pixels, p => Assert.Equal(100, p.QuantStatus.Results.Sum(r => r.WeightPercent), 6));
            Assert.All(pixels, p => Assert.Equal(26, p.QuantStatus.Results.OrderByDescending(r => r.WeightPercent).First().AtomicNumber));
            Assert.All(pixels, p => Assert.Equal(QuantAnalysisStatus.Pending, p.QuantStatus.Status));
            // An empty array of chord lists makes StartAcquisition throw InvalidSettingsException.
            settings.ChordLists = new ChordList[0];
            Assert.Throws<InvalidSettingsException>(() => controller.StartAcquisition(settings));
        }

        [Fact]
        public void MasterXSyncMapCountsFramesAndPausesWithTheScan()
        {
            IXSyncEdMapSettings settings = AcquireFactory.CreateXSyncEdMapSettings();
            settings.XSyncSettings.SynchronizationMode = XSyncMode.Master;
            settings.XSyncSettings.SyncSettings.DwellTimeMicroSeconds = 500;
            settings.XSyncSettings.FrameCount = 2;
            // At 1/64 a 0.25-wide rectangle is 16 by 16 pixels, so two frames scan 512 pixels, the
            // count checked at the end. At 500 microseconds a pixel, one frame takes about 128 ms.
            settings.XSyncSettings.AcquisitionRegion.CreateRectangleRegion(new System.Windows.Rect(0.5, 0.5, 0.25, 0.25), PixelSize);
            IXSyncEdMapAcquisitionController controller = new XSyncEdMapAcquisitionController();
            var frames = new List<int>();
            int pauses = 0;
            IEdMapAcquisitionData data = null;
            controller.FrameCompleted += (s, e) => frames.Add(e.FrameNumber);
            controller.PauseRequested += (s, e) => pauses++;
            controller.ExperimentFinished += (s, e) => data = e.Value;

            controller.StartAcquisition(settings);
            // The pause is requested as soon as the scan starts. The 100 ms sleep gives the
            // controller time to reach Paused before the diagnostics are read.
            controller.NotifyPauseResume(true);
            Thread.Sleep(100);
            Assert.Equal(SynchronizationStates.Paused, controller.GetDiagnostics().SynchronizationStates);
            controller.NotifyPauseResume(false);
            Assert.True(SpinWait.SpinUntil(() => data != null, TimeSpan.FromSeconds(30)));

            // The pause and the resume together raise PauseRequested once.
            Assert.Equal(1, pauses);
            Assert.Equal(new[] { 1, 2 }, frames);
            IXSyncDiagnostics diagnostics = controller.GetDiagnostics();
            Assert.Equal(2u, diagnostics.FrameCount);
            Assert.Equal(2u * 16 * 16, diagnostics.PixelCount);
            Assert.Equal(SynchronizationStates.Idle, diagnostics.SynchronizationStates);
            // DataTests.Counts returns the spectrum's channel counts, so a positive sum means the
            // map summed real X-rays.
            Assert.True(DataTests.Counts(data.EdSpectrum).Sum() > 0);
        }

        [Fact]
        public void ClosedShutterStopsTheCountsUntilItOpens()
        {
            IEdDetectorControl[] controls = AcquireFactory.CreateEdDetectorControl();
            // The test uses the first detector that has a shutter. Later it asserts that at least
            // one other detector has none.
            IEdDetectorControl control = controls.First(c => c.ShutterControl != null);
            var monitor = AcquireFactory.CreateMonitorControl();
            int changes = 0;
            control.ShutterControl.StatusChanged += (s, e) => changes++;
            try
            {
                Assert.True(control.ShutterControl.CanCloseShutter());
                control.ShutterControl.CloseShutter();

                Assert.Equal(DetectorShutterState.Closed, control.ShutterControl.Status.State);
                Assert.False(control.DetectorStatus.IsDetectorReady);
                // Closing the shutter raises StatusChanged once, and the closed detector reports
                // zero output rate and is not ready.
                Assert.Equal(1, changes);
                Assert.Contains(monitor.EdStatus.Values, s => s.OutputRate == 0);
                // Each status formats as its key followed by its count rate and dead time, with
                // the dead time given to one decimal.
                Assert.Contains(monitor.EdStatus, p => p.Value.ToString() == $"{p.Key}: 0 cps, 0.0 % dead time");
                Assert.Contains(controls, c => c.ShutterControl == null);
            }
            finally
            {
                // The shutter is reopened in finally so that a failing assert leaves no closed
                // detector to later tests that need counts.
                control.ShutterControl.OpenShutter();
            }

            Assert.True(control.DetectorStatus.IsDetectorReady);
            // Once the shutter is open again, no detector in the monitor reports zero output rate.
            Assert.DoesNotContain(monitor.EdStatus.Values, s => s.OutputRate == 0);
        }

        [Fact]
        public void StandbyDetectorCoolsDownBeforeItOperatesAgain()
        {
            // Detector 1 starts operating, so CanEnterAutomaticMode is false, and it is then put
            // into standby.
            IEdDetectorControl control = AcquireFactory.CreateEdDetectorControl()[1];
            Assert.False(control.ThermalControl.CanEnterAutomaticMode());
            control.ThermalControl.EnterStandbyMode();
            Assert.Equal(DetectorOperatingState.Standby, control.ThermalControl.Status.OperatingState);
            // Entering standby a second time throws DetectorControlException.
            Assert.Throws<DetectorControlException>(() => control.ThermalControl.EnterStandbyMode());

            control.ThermalControl.EnterAutomaticMode();

            // Leaving standby goes to CoolingDown first. IsDetectorReady turns true only after
            // cooling, within 30 seconds.
            Assert.Equal(DetectorOperatingState.CoolingDown, control.ThermalControl.Status.OperatingState);
            Assert.True(SpinWait.SpinUntil(() => control.DetectorStatus.IsDetectorReady, TimeSpan.FromSeconds(30)));
        }
    }
}

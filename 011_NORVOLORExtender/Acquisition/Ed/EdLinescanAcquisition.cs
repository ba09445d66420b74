using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NORVOLOR.Extender.Data;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Data.Region;
using NORVOLOR.Instrument;

namespace NORVOLOR.Extender.Acquisition.Ed
{
    /// <summary>
    /// The scan settings of a linescan.
    /// </summary>
    public interface ILinescanScanSettings
    {
        /// <summary>Gets or sets the number of frames (passes along the line).</summary>
        int FrameCount { get; set; }

        /// <summary>
        /// Makes the line scanned.
        /// </summary>
        /// <param name="x1">The first point's X, in fractions of the field width.</param>
        /// <param name="y1">The first point's Y.</param>
        /// <param name="x2">The second point's X.</param>
        /// <param name="y2">The second point's Y.</param>
        /// <param name="numberOfPoints">The points acquired along the line, at least two.</param>
        /// <param name="width">The width of the strip each point sweeps across the line, in fractions of the field width.</param>
        /// <param name="mode">How the two points define the line.</param>
        void CreateLinescanRegion(double x1, double y1, double x2, double y2, int numberOfPoints, double width, LineDefinitionMode mode);
    }

    /// <summary>
    /// The settings of a linescan: the ED settings' acquisition time is each point's dwell.
    /// </summary>
    public interface IEdLinescanSettings
    {
        /// <summary>Gets the ED hardware settings.</summary>
        IEdSettings EdSettings { get; }

        /// <summary>Gets the scan settings.</summary>
        ILinescanScanSettings ScanSettings { get; }
    }

    /// <summary>
    /// Acquires ED linescans.
    /// </summary>
    public interface IEdLinescanAcquisitionController
    {
        /// <summary>Raised, on the acquisition's thread, when the scan begins.</summary>
        event EventHandler<AcquisitionStartedEventArgs<IEdLinescanAcquisitionData>> ExperimentStarted;

        /// <summary>Raised, on the acquisition's thread, when the acquisition has ended.</summary>
        event EventHandler<AcquisitionFinishedEventArgs<IEdLinescanAcquisitionData>> ExperimentFinished;

        /// <summary>
        /// Starts acquiring a linescan.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>The linescan data, filling pass by pass.</returns>
        /// <exception cref="InvalidSettingsException">The settings are not valid.</exception>
        /// <exception cref="AcquisitionStartException">The hardware is busy or refused the settings.</exception>
        IEdLinescanAcquisitionData StartAcquisition(IEdLinescanSettings settings);

        /// <summary>
        /// Stops the acquisition and waits for it to finish.
        /// </summary>
        /// <param name="mode">Whether the pass being scanned is finished first.</param>
        void StopAcquisition(ExperimentStopMode mode);

        /// <summary>
        /// Removes a line from those this controller keeps, releasing its data.
        /// </summary>
        /// <param name="line">The line.</param>
        void Delete(IEdLine line);
    }

    /// <summary>
    /// The settings of a linescan.
    /// </summary>
    internal sealed class EdLinescanSettings : IEdLinescanSettings, ILinescanScanSettings
    {
        /// <inheritdoc />
        public IEdSettings EdSettings { get; } = new EdSettings { AcquisitionTime = TimeSpan.FromMilliseconds(10), TimeMode = EdTimeMode.Dwell };

        /// <inheritdoc />
        public ILinescanScanSettings ScanSettings
        {
            get { return this; }
        }

        /// <inheritdoc />
        public int FrameCount { get; set; } = 1;

        /// <summary>Gets the first end of the line, or null until a line is made.</summary>
        public Tuple<double, double> Start { get; private set; }

        /// <summary>Gets the second end of the line.</summary>
        public Tuple<double, double> End { get; private set; }

        /// <summary>Gets the points acquired.</summary>
        public int NumberOfPoints { get; private set; }

        /// <summary>Gets the width of the strip each point sweeps.</summary>
        public double Width { get; private set; }

        /// <inheritdoc />
        public void CreateLinescanRegion(double x1, double y1, double x2, double y2, int numberOfPoints, double width, LineDefinitionMode mode)
        {
            if (numberOfPoints < 2 || width < 0 || (x1 == x2 && y1 == y2))
            {
                throw new ArgumentException("A line has two distinct ends, at least two points and no negative width.");
            }

            Start = mode == LineDefinitionMode.FromCentreAndAngle ? Tuple.Create((2 * x1) - x2, (2 * y1) - y2) : Tuple.Create(x1, y1);
            End = Tuple.Create(x2, y2);
            NumberOfPoints = numberOfPoints;
            Width = width;
        }

        /// <summary>
        /// Gets the beam positions of a point: four across the strip, perpendicular to the line.
        /// </summary>
        public IList<Tuple<double, double>> Positions(int point)
        {
            double dx = End.Item1 - Start.Item1, dy = End.Item2 - Start.Item2;
            double length = Math.Sqrt((dx * dx) + (dy * dy));
            double x = Start.Item1 + (dx * point / (NumberOfPoints - 1));
            double y = Start.Item2 + (dy * point / (NumberOfPoints - 1));
            return new[] { -0.375, -0.125, 0.125, 0.375 }
                .Select(f => Tuple.Create(x - (dy / length * f * Width), y + (dx / length * f * Width)))
                .ToList();
        }
    }

    /// <summary>
    /// Acquires ED linescans with the instrument's enabled devices.
    /// </summary>
    internal sealed class EdLinescanAcquisitionController : IEdLinescanAcquisitionController
    {
        private readonly AcquisitionThread acquisition = new AcquisitionThread();
        private readonly List<IEdLine> lines = new List<IEdLine>();
        private readonly ManualResetEvent finishFrame = new ManualResetEvent(false);
        private volatile bool isAcquiring;

        /// <inheritdoc />
        public event EventHandler<AcquisitionStartedEventArgs<IEdLinescanAcquisitionData>> ExperimentStarted;

        /// <inheritdoc />
        public event EventHandler<AcquisitionFinishedEventArgs<IEdLinescanAcquisitionData>> ExperimentFinished;

        /// <inheritdoc />
        public IEdLinescanAcquisitionData StartAcquisition(IEdLinescanSettings settings)
        {
            var linescan = (EdLinescanSettings)settings;
            List<string> errors = EdHardware.Capabilities.Check(settings.EdSettings);
            if (linescan.Start == null)
            {
                errors.Add("No line is set.");
            }

            if (linescan.FrameCount < 1 || settings.EdSettings.AcquisitionTime <= TimeSpan.Zero)
            {
                errors.Add("A linescan needs at least one frame and a positive dwell.");
            }

            if (errors.Count > 0)
            {
                throw new InvalidSettingsException(errors);
            }

            Dictionary<EdDeviceSegment, EdDetector> segments = PixelScan.Claim(settings.EdSettings);
            EdSpectrum spectrum = EdHardware.CreateSpectrum(settings.EdSettings, segments.Values.ToList());
            var chord = new Chord(0, 0, linescan.NumberOfPoints);
            var map = new EdMap(new ChordListRegion(new ChordList(new[] { chord }, 1.0 / linescan.NumberOfPoints)), settings.EdSettings.NumberOfChannels, segments.Keys, spectrum.ZeroChannelValue);
            double dwell = PixelScan.Dwell(settings.EdSettings, segments.Values);
            var line = new EdLine(map, dwell);
            var data = new EdLinescanAcquisitionData(line, spectrum);
            lock (lines)
            {
                lines.Add(line);
            }

            finishFrame.Reset();
            isAcquiring = true;
            spectrum.IsAcquiring = true;
            acquisition.Start("ED linescan acquisition", stop => Run(data, linescan, chord, map, spectrum, segments, linescan.FrameCount, dwell, stop));
            return data;
        }

        /// <inheritdoc />
        public void StopAcquisition(ExperimentStopMode mode)
        {
            if (mode == ExperimentStopMode.FinishAndSave)
            {
                finishFrame.Set();
                while (isAcquiring)
                {
                    Thread.Sleep(10);
                }
            }
            else
            {
                acquisition.Stop();
            }
        }

        /// <inheritdoc />
        public void Delete(IEdLine line)
        {
            lock (lines)
            {
                lines.Remove(line);
            }

            line.Dispose();
        }

        private void Run(IEdLinescanAcquisitionData data, EdLinescanSettings linescan, Chord chord, EdMap map, EdSpectrum spectrum, Dictionary<EdDeviceSegment, EdDetector> segments, int frameCount, double dwell, WaitHandle stop)
        {
            Exception error = null;
            try
            {
                ExperimentStarted?.Invoke(this, new AcquisitionStartedEventArgs<IEdLinescanAcquisitionData>(data));
                for (int frame = 0; frame < frameCount && !finishFrame.WaitOne(0); frame++)
                {
                    if (!PixelScan.Scan(chord, (x, y) => linescan.Positions(x), dwell, segments, map, spectrum, stop))
                    {
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                error = e;
            }
            finally
            {
                EdHardware.Release();
                spectrum.IsAcquiring = false;
                isAcquiring = false;
                ExperimentFinished?.Invoke(this, new AcquisitionFinishedEventArgs<IEdLinescanAcquisitionData>(data, error));
            }
        }
    }
}

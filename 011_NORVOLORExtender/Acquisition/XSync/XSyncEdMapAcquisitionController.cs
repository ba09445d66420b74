using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NORVOLOR.Extender.Acquisition.Ed;
using NORVOLOR.Extender.Data;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Data.Region;
using NORVOLOR.Instrument;

namespace NORVOLOR.Extender.Acquisition.XSync
{
    /// <summary>
    /// Acquires ED maps from the instrument's enabled devices, each a segment of the map, as the
    /// microscope scans the region's chords.
    /// </summary>
    internal sealed class XSyncEdMapAcquisitionController : IXSyncEdMapAcquisitionController
    {
        private readonly AcquisitionThread acquisition = new AcquisitionThread();
        private readonly List<IEdMap> maps = new List<IEdMap>();

        /// <inheritdoc />
        public event EventHandler<AcquisitionStartingEventArgs<IEdMapAcquisitionData>> ExperimentStarting;

        /// <inheritdoc />
        public event EventHandler<AcquisitionStartedEventArgs<IEdMapAcquisitionData>> ExperimentStarted;

        /// <inheritdoc />
        public event EventHandler<AcquisitionFinishedEventArgs<IEdMapAcquisitionData>> ExperimentFinished;

        /// <inheritdoc />
        public IEdMapAcquisitionData StartAcquisition(IXSyncEdMapSettings settings)
        {
            IEdSettings edSettings = settings.EdSettings;
            var region = (settings.XSyncSettings.AcquisitionRegion as XSyncRegion)?.Region as IChordListRegion;
            List<string> errors = EdHardware.Capabilities.Check(edSettings);
            if (region == null || !region.ChordList.Any())
            {
                errors.Add("The acquisition region is not a chord list with chords.");
            }

            int frameCount = settings.XSyncSettings.FrameCount;
            if (frameCount < 1)
            {
                errors.Add("At least one frame must be scanned.");
            }

            if (errors.Count > 0)
            {
                throw new InvalidSettingsException(errors);
            }

            EdHardware.Claim();
            try
            {
                List<EdDetector> detectors = EdHardware.Configure(edSettings);
                var segments = detectors.ToDictionary(d => new EdDeviceSegment());
                var map = new EdMap(region, edSettings.NumberOfChannels, segments.Keys, EdHardware.ZeroChannelValue(detectors[0], edSettings.EnergyRange));
                var data = new EdMapAcquisitionData(map);
                lock (maps)
                {
                    maps.Add(map);
                }

                ExperimentStarting?.Invoke(this, new AcquisitionStartingEventArgs<IEdMapAcquisitionData>(data));
                acquisition.Start("XSync ED map acquisition", stop => Run(data, map, segments, region.ChordList, frameCount, stop));
                return data;
            }
            catch
            {
                EdHardware.Release();
                throw;
            }
        }

        /// <inheritdoc />
        public void StopAcquisition()
        {
            acquisition.Stop();
        }

        /// <inheritdoc />
        public void Delete(IEdMap map)
        {
            lock (maps)
            {
                maps.Remove(map);
            }

            map.Dispose();
        }

        private void Run(IEdMapAcquisitionData data, EdMap map, Dictionary<EdDeviceSegment, EdDetector> segments, ChordList chords, int frameCount, WaitHandle stop)
        {
            Exception error = null;
            try
            {
                ExperimentStarted?.Invoke(this, new AcquisitionStartedEventArgs<IEdMapAcquisitionData>(data));
                Microscope microscope = Hardware.Microscope;
                for (int frame = 0; frame < frameCount; frame++)
                {
                    foreach (Chord chord in chords)
                    {
                        double dwell = microscope.PixelDwellTime.TotalSeconds;
                        if (!microscope.ScanLine(chord.Length, stop))
                        {
                            return;
                        }

                        foreach (var segment in segments)
                        {
                            for (int x = chord.X; x < chord.X + chord.Length; x++)
                            {
                                double live;
                                short[] events = segment.Value.Collect(dwell, out live);
                                map.AddPixel(x, chord.Y, events, dwell, live);
                            }

                            map.OnDataChanged(chord, segment.Key);
                        }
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
                ExperimentFinished?.Invoke(this, new AcquisitionFinishedEventArgs<IEdMapAcquisitionData>(data, error));
            }
        }
    }
}

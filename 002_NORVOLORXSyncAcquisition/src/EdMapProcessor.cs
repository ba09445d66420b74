using NORVOLOR.Extender.Data;
using NORVOLOR.Extender.Data.Ed;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace NORVOLOR.XSyncAcquisition
{
    /// <summary>
    /// An <see cref="IEdMap"/> consumer that will coordinate spectrum correction
    /// and retrieval to ensure that the fastest possible data arrive is provided
    /// to the xsync client.
    /// </summary>
    internal class EdMapProcessor : IDisposable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EdMapProcessor"/> class.
        /// </summary>
        /// <param name="edMap">Map information from the detector.</param>
        /// <param name="totalNumberOfSpectra">The total number of spectra for the acquisition</param>
        /// <exception cref="ArgumentNullException"><paramref name="edMap"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="totalNumberOfSpectra"/> is less than one.</exception>
        public EdMapProcessor(IEdMap edMap, int totalNumberOfSpectra)
        {
            if (edMap == null)
            {
                throw new ArgumentNullException(nameof(edMap), "edMap can not be null");
            }

            if (totalNumberOfSpectra < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(totalNumberOfSpectra), "totalNumberOfSpectra must be greater than 0");
            }

            syncLock = new object();
            nextRequestedPixelIndex = 0;
            lastCorrectedPixelIndex = -1;
            maximumIndex = totalNumberOfSpectra - 1;
            width = edMap.Width;
            pixelSize = edMap.PixelSize;
            numberOfChannels = edMap.NumberOfChannels;

            if (IsLogDebugEnabled)
            {
                Log.DebugFormat(CultureInfo.InvariantCulture, "Initialize Ed Map processor : {0} : {1} : {2}", totalNumberOfSpectra, width, numberOfChannels);
            }

            // Provide extra buffer space to help cope with pixel skew
            correctedSpectra = new BlockingCollection<PixelSpectrum>(width);
            cancelTokenSource = new CancellationTokenSource();
            acquiredChords = new BlockingCollection<Chord>();

            // The map must also implement IEdAcquirer; the cast throws InvalidCastException
            // otherwise.
            var segmentIds = ((IEdAcquirer)edMap).SegmentIds;
            pixelTracker = new PixelTracker(segmentIds, width);

            // One task per full line of the map, clamped to between 1 and 3; for example 250
            // spectra at width 100 gives 2 tasks, and 50 spectra gives 1.
            int taskCount = totalNumberOfSpectra / width;
            taskCount = Math.Max(1, taskCount);
            taskCount = Math.Min(3, taskCount);

            // Aiming for one per EdData line but up to 3 per map - if the data is tiny then fewer tasks
            processingTasks = new List<Task>();
            for (int i = 0; i < taskCount; i++)
            {
                processingTasks.Add(StartProcessing(edMap));
            }

            // Runs once every processing task has ended, however it ended, so spectra left behind
            // after a cancel or failure are still disposed.
            Task.Factory.ContinueWhenAll(processingTasks.ToArray(), _ =>
            {
                // If the tasks ended before every spectrum was corrected (cancelled or failed)
                // then the remaining work has to be abandoned and cleaned up here
                if (lastCorrectedPixelIndex < maximumIndex)
                {
                    // If this task completed AFTER Stop() then the following will
                    // have no effect on the other threads because they're all
                    // cancelled/complete.
                    acquiredChords.CompleteAdding();
                    correctedSpectra.CompleteAdding();

                    // Cleanup anything that hasn't been handed over to the client ready for
                    // insertion into the final map
                    foreach (PixelSpectrum s in correctedSpectra.GetConsumingEnumerable())
                    {
                        s.Dispose();
                    }

                    lastCorrectedPixelIndex = maximumIndex;
                }

                // Don't want to keep any references to the tasks
                processingTasks = null;
            });

            // Subscribed last, so no line can arrive before the collections and tasks exist.
            edMap.DataChanged += OnEdMapDataChanged;
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Event method that add chords to the queue for processing into spectra.
        /// </summary>
        private void OnEdMapDataChanged(object sender, SpatialDataChangedEventArgs e)
        {
            // Each event must carry exactly one line, because it becomes a single chord.
            if (e.ChangedPixels.Height > 1)
            {
                throw new NotSupportedException("Only single lines are supported");
            }

            // Add a chord for every segment
            try
            {
                Chord chord = new Chord(e.ChangedPixels.X, e.ChangedPixels.Y, e.ChangedPixels.Width);
                foreach (EdDeviceSegment segment in e.Ids)
                {
                    // A chord is recorded against every segment that reported it, and GetNext only
                    // yields chords once the tracker considers them ready.
                    pixelTracker.Add(segment, chord);
                }

                foreach (var spectrum in pixelTracker.GetNext())
                {
                    if (IsLogDebugEnabled)
                    {
                        Log.DebugFormat(CultureInfo.InvariantCulture, "acquired chord : {0}, {1}, {2}", spectrum.X, spectrum.Y, spectrum.Length);
                    }

                    acquiredChords.Add(spectrum);
                }

                // Set only after the chords have been queued; until then GetCorrectedSpectra
                // returns without touching the caller's arrays.
                acquisitionHasStarted = true;
            }
            catch (InvalidOperationException)
            {
                // Either cancelled, or the finished method has finished first
            }

            return;
        }

        /// <summary>
        /// Starts the processing of chords into extracted, corrected spectra
        /// that are stored in a simple buffer ready to be fed back to the
        /// XSync client.
        /// </summary>
        private Task StartProcessing(IEdMap map)
        {
            var token = cancelTokenSource.Token;
            Stopwatch taskTimer = null;

            //  Hold onto a reference so we can unhook in the correct thread
            var extractor = (IEdSpectrumExtraction)map;

            Task newTask = Task.Factory.StartNew(() =>
            {
                try
                {
                    foreach (Chord chord in acquiredChords.GetConsumingEnumerable(token))
                    {
                        token.ThrowIfCancellationRequested();

                        if (IsLogDebugEnabled && taskTimer == null)
                        {
                            taskTimer = Stopwatch.StartNew();
                        }

                        Stopwatch timer = null;
                        if (IsLogDebugEnabled)
                        {
                            Log.DebugFormat(CultureInfo.InvariantCulture, "extract chord : {0} : {1} : {2}", chord.X, chord.Y, chord.Length);
                            timer = Stopwatch.StartNew();
                        }

                        var lineSegment = new ChordList(new[] { chord }, pixelSize);
                        var correctedSpectraList = extractor.GetCorrectedPixelSpectra(lineSegment).ToList();

                        if (IsLogDebugEnabled)
                        {
                            timer.Stop();
                            Log.DebugFormat(CultureInfo.InvariantCulture, "correction time : {0}", timer.ElapsedMilliseconds);
                        }

                        // If the chord is mid-way through a set of spectra then we need to
                        // hold off until all previous pixels have been added to the queue
                        // because they will be requested in order.
                        PixelSpectrum first = correctedSpectraList.FirstOrDefault();
                        if (first != null)
                        {
                            // Row-major pixel index; for example X 5, Y 3 at width 100 is 305.
                            int firstPixelIndex = first.Y * width + first.X;

                            if (IsLogDebugEnabled)
                            {
                                int offset = firstPixelIndex - lastCorrectedPixelIndex;
                                if (offset > 1)
                                {
                                    Log.DebugFormat(CultureInfo.InvariantCulture, "Spectra corrected at offset {0} from {1}", offset, lastCorrectedPixelIndex);
                                }
                            }

                            // Spin until every earlier pixel has been added, so spectra enter the
                            // buffer strictly in pixel order. For example, with width 100 a chord
                            // starting at X 0, Y 2 has index 200 and waits until
                            // lastCorrectedPixelIndex reaches 199. Cancellation is checked on each
                            // pass so a stopped acquisition cannot leave this task spinning.
                            while (firstPixelIndex - lastCorrectedPixelIndex > 1)
                            {
                                token.ThrowIfCancellationRequested();
                                Thread.Sleep(10);
                            }

                            if (IsLogDebugEnabled)
                            {
                                int lastPixelIndex = firstPixelIndex + correctedSpectraList.Count - 1;
                                Log.DebugFormat(CultureInfo.InvariantCulture, "add {0} spectra : {1} to {2} to buffer : {3}", correctedSpectraList.Count, firstPixelIndex, lastPixelIndex, lastCorrectedPixelIndex);
                            }
                        }

                        foreach (PixelSpectrum pixelSpectrum in correctedSpectraList)
                        {
                            correctedSpectra.Add(pixelSpectrum, token);
                            // The index only advances after the spectrum is in the buffer, which
                            // is what the wait above in the other tasks relies on; Add blocks
                            // while the buffer holds width spectra, so a slow client throttles
                            // correction.
                            Interlocked.Increment(ref lastCorrectedPixelIndex);
                        }

                        // The task that adds the final pixel closes both collections, which ends
                        // the consuming loops of every other task and lets the client's retrieval
                        // loop stop.
                        if (lastCorrectedPixelIndex == maximumIndex)
                        {
                            acquiredChords.CompleteAdding();
                            // Completing correctedSpectra tells the client that no more spectra
                            // will be added.
                            correctedSpectra.CompleteAdding();
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    Log.Info("EdSpectrum correction was cancelled");
                }
                catch (InvalidOperationException)
                {
                    // Complete adding or dispose...only available exceptions
                }
                catch (Exception e)
                {
                    Log.Error("Unexpected error whilst extracting corrected spectrum from map", e);
                }
                finally
                {
                    // Always needs to happen to prevent receiving any events
                    // after something that is disposed                  
                    map.DataChanged -= OnEdMapDataChanged;

                    // taskTimer is only created while debug logging is on, and stays null if this
                    // task never took a chord.
                    if (taskTimer != null && IsLogDebugEnabled)
                    {
                        taskTimer.Stop();
                        Log.DebugFormat(CultureInfo.InvariantCulture, "corrected {0} spectra in {1} ms", lastCorrectedPixelIndex + 1, taskTimer.ElapsedMilliseconds);
                    }
                }
            }, token, TaskCreationOptions.LongRunning, TaskScheduler.Default);

            return newTask;
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets the zero based index of the last spectrum that has been extracted and corrected.
        /// </summary>
        public int LastCorrectedSpectrumIndex
        {
            get { return lastCorrectedPixelIndex; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has finished processing.
        /// </summary>
        public bool IsFinished
        {
            get { return lastCorrectedPixelIndex >= maximumIndex; }
        }

        #endregion Properties

        #region Fields

        /// <summary>
        /// The Log instance
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A value to indicate whether logging debug messages is turned on.
        /// </summary>
        private static readonly bool IsLogDebugEnabled = Log.IsDebugEnabled;

        /// <summary>
        /// The width of the map (in pixels)
        /// </summary>
        private int width;

        /// <summary>
        /// Cache the pixel size from the map because we'll need it a lot
        /// </summary>
        private double pixelSize;

        /// <summary>
        /// The number of spectral channels in each spectrum
        /// </summary>
        private int numberOfChannels;

        /// <summary>
        /// The last corrected spectrum index that was added to the corrected spectra collection.
        /// </summary>
        private int lastCorrectedPixelIndex;

        /// <summary>
        /// The index of the next corrected pixel to be taken from the buffer
        /// </summary>
        private int nextRequestedPixelIndex;

        /// <summary>
        /// The maximum zero-based index value
        /// </summary>
        private int maximumIndex;

        /// <summary>
        /// The completed spectra that are ready to go.
        /// </summary>
        private BlockingCollection<PixelSpectrum> correctedSpectra;

        /// <summary>
        /// Records whether the instance has been disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Token used to cancel within multi-threaded context.
        /// </summary>
        private CancellationTokenSource cancelTokenSource;

        /// <summary>
        /// The lock object for critical sections.
        /// </summary>
        private object syncLock;

        /// <summary>
        /// A value indicating whether acquisition has started
        /// </summary>
        private bool acquisitionHasStarted;

        /// <summary>
        /// The collection of chords that have been acquired
        /// </summary>
        private BlockingCollection<Chord> acquiredChords;

        /// <summary>
        /// Records the acquisition of map segments to determine when
        /// a chord is ready to be processed...
        /// </summary>
        private PixelTracker pixelTracker;

        /// <summary>
        /// The current set of processing tasks being used to extract and correct
        /// spectra from the incoming chords.
        /// </summary>
        /// <remarks>Set to NULL when the tasks have finished or been cancelled.</remarks>
        private List<Task> processingTasks;

        #endregion Fields

        #region IDisposable

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Dispose any objects which support IDisposable here.
                    Stop();

                    // Cleanup...unfortunately BlockingCollection doesn't clean itself up...so we have to
                    // manually dispose everything that was added but not removed
                    PixelSpectrum spectrum;
                    // Spectra still in the buffer are disposed one by one before the collection
                    // itself is disposed.
                    while (correctedSpectra.TryTake(out spectrum))
                    {
                        spectrum.Dispose();
                    }

                    // Throw away any queued chords
                    acquiredChords.Dispose();
                    correctedSpectra.Dispose();
                }

                disposed = true;
            }
        }

        /// <summary>
        /// Releases all resources used by this <see cref="EdMapProcessor"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable

        #region Methods

        /// <summary>
        /// Cancels outstanding processing tasks.
        /// </summary>
        public void Stop()
        {
            lock (syncLock)
            {
                // Stop can be called more than once, for example by Dispose after an explicit
                // Stop; the null check makes later calls do nothing.
                if (cancelTokenSource != null)
                {
                    // Cancel correction tasks
                    cancelTokenSource.Cancel();
                    cancelTokenSource.Dispose();
                    cancelTokenSource = null;
                }
            }
        }

        /// <summary>
        /// Gets a batch of corrected spectra.  This is a synchronous method that will
        /// return only when all of the requested spectra have been corrected.
        /// </summary>
        /// <param name="startIndex">The first spectrum index to return</param>
        /// <param name="endIndex">The last spectra index to return</param>
        /// <param name="spectrumData">An array to store the pixel data in</param>
        /// <param name="livetimes">An array to store the livetime values in</param>
        /// <param name="realtimes">An array to store the realtime values in</param>
        /// <param name="zeroChannelValue">Receives the zero channel value of the last retrieved spectrum</param>
        public void GetCorrectedSpectra(int startIndex, int endIndex, int[] spectrumData, double[] livetimes, double[] realtimes, ref double zeroChannelValue)
        {
            // Check and validate all of the parameters
            if (startIndex != nextRequestedPixelIndex)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "startIndex must be {0}", nextRequestedPixelIndex));
            }

            // endIndex is inclusive, so asking for 0 to 9 returns 10 spectra.
            if (endIndex < startIndex || endIndex > maximumIndex)
            {
                throw new ArgumentOutOfRangeException(nameof(endIndex), string.Format(CultureInfo.InvariantCulture, "endIndex must be within the range {0} to {1}", startIndex, maximumIndex));
            }

            if (spectrumData == null)
            {
                throw new ArgumentNullException(nameof(spectrumData), "spectrumData can not be null");
            }

            int numberOfSpectra = (endIndex - startIndex) + 1;
            // Each spectrum takes numberOfChannels ints; for example 10 spectra of 4096 channels
            // need at least 40960 elements.
            if (spectrumData.Length < numberOfSpectra * numberOfChannels)
            {
                throw new ArgumentOutOfRangeException(nameof(spectrumData), "Array is too small for the number of spectra and channels");
            }

            if (livetimes == null)
            {
                throw new ArgumentNullException(nameof(livetimes), "livetimes can not be null");
            }

            if (livetimes.Length < numberOfSpectra)
            {
                throw new ArgumentOutOfRangeException(nameof(livetimes), "Array is too small for the number of spectra");
            }

            if (realtimes == null)
            {
                throw new ArgumentNullException(nameof(realtimes), "realtimes can not be null");
            }

            if (realtimes.Length < numberOfSpectra)
            {
                throw new ArgumentOutOfRangeException(nameof(realtimes), "Array is too small for the number of spectra");
            }

            // Nothing has been acquired yet, so leave the caller's arrays untouched
            if (!acquisitionHasStarted)
            {
                return;
            }

            if (disposed)
            {
                throw new ObjectDisposedException("EdMapProcessor");
            }

            if (IsLogDebugEnabled)
            {
                Log.DebugFormat(CultureInfo.InvariantCulture, "request spectra : {0} to {1} from buffer : {2}", startIndex, endIndex, correctedSpectra.Count);
            }

            var retrievedSpectra = new List<PixelSpectrum>();

            // In theory this will only return bytes to the client that we've already collected from
            // the hardware, but there is a potential race condition so we can't check lastindex
            while (!correctedSpectra.IsCompleted && nextRequestedPixelIndex <= endIndex)
            {
                PixelSpectrum spectrum = correctedSpectra.Take();
                // Overwritten for each spectrum taken, so the caller receives the value from the
                // last one.
                zeroChannelValue = spectrum.ZeroChannelValue;
                retrievedSpectra.Add(spectrum);
                Interlocked.Increment(ref nextRequestedPixelIndex);
            }

            // For efficiency, only the spectra actually retrieved are copied and returned to the client...
            int spectraIndex = 0;
            int byteIndex = 0;
            foreach (PixelSpectrum pixelSpectrum in retrievedSpectra)
            {
                int pixelSpectrumNumberOfChannels = pixelSpectrum.NumberOfChannels;
                pixelSpectrum.CopyTo(0, spectrumData, byteIndex, pixelSpectrumNumberOfChannels);
                livetimes[spectraIndex] = pixelSpectrum.LiveTime;
                realtimes[spectraIndex] = pixelSpectrum.RealTime;

                spectraIndex++;
                byteIndex += pixelSpectrumNumberOfChannels;

                // Make sure we hand this back to the buffer manager ready for recycling
                pixelSpectrum.Dispose();
            }
        }

        #endregion Methods
    }
}

using System;
using System.Collections.Generic;
using NORVOLOR.Extender.Data.Ed;
using NORVOLOR.Extender.Data.Image;

namespace NORVOLOR.Extender.Processing.Ed
{
    /// <summary>
    /// The state of map or line processing.
    /// </summary>
    public enum ProcessingProgressState
    {
        /// <summary>Some pixels are processed.</summary>
        InProgress,

        /// <summary>Every pixel is processed.</summary>
        Completed,

        /// <summary>Processing was cancelled or failed.</summary>
        Cancelled,

        /// <summary>The name the linescan screen gives <see cref="Completed"/>.</summary>
        Complete = Completed
    }

    /// <summary>
    /// Raised as processing goes on.
    /// </summary>
    public class ProcessingProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessingProgressEventArgs"/> class.
        /// </summary>
        /// <param name="state">The processing's state.</param>
        /// <param name="progressPercentage">The part processed, in percent.</param>
        public ProcessingProgressEventArgs(ProcessingProgressState state, double progressPercentage)
        {
            State = state;
            ProgressPercentage = progressPercentage;
        }

        /// <summary>Gets the processing's state.</summary>
        public ProcessingProgressState State { get; }

        /// <summary>Gets the part processed, in percent.</summary>
        public double ProgressPercentage { get; }
    }

    /// <summary>
    /// Raised when line processing begins.
    /// </summary>
    public class LineProcessingInitialisingEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Raised when line processing has ended.
    /// </summary>
    public class LineProcessingCompleteEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The settings of map and line processing.
    /// </summary>
    public interface IEdMapProcessingSettings
    {
    }

    /// <summary>
    /// The settings of window integral processing.
    /// </summary>
    public interface IEdMapWindowIntegralSettings : IEdMapProcessingSettings
    {
    }

    /// <summary>
    /// The settings of filtered least squares (FLS) processing.
    /// </summary>
    public interface IEdMapFLSSettings : IEdMapProcessingSettings
    {
    }

    /// <summary>
    /// Makes element images from an ED map, on a thread of its own.
    /// </summary>
    public interface IEdMapProcessor : IDisposable
    {
        /// <summary>Raised as the images fill, and when they are complete.</summary>
        event EventHandler<ProcessingProgressEventArgs> ProgressChanged;

        /// <summary>
        /// Starts making an image per element identified in the map.
        /// </summary>
        /// <param name="data">The map data.</param>
        /// <param name="settings">The processing's settings.</param>
        /// <returns>The images, filling as processing goes on.</returns>
        /// <exception cref="InvalidOperationException">No element is identified in the map.</exception>
        IReadOnlyList<IEdMapImage> StartProcessing(IEdMapAcquisitionData data, IEdMapProcessingSettings settings);

        /// <summary>
        /// Cancels processing and waits for it to end.
        /// </summary>
        void CancelProcessing();
    }

    /// <summary>
    /// Makes element images from the counts in a window around each element's line.
    /// </summary>
    public interface IEdMapWindowIntegralProcessor : IEdMapProcessor
    {
    }

    /// <summary>
    /// Makes element images from a filtered least squares fit of the elements' lines, which
    /// removes the background and separates overlapping peaks.
    /// </summary>
    public interface IEdMapFLSProcessor : IEdMapProcessor
    {
    }

    /// <summary>
    /// Makes element profiles from a linescan, on a thread of its own.
    /// </summary>
    public interface IEdLineProcessor : IDisposable
    {
        /// <summary>Raised when processing begins.</summary>
        event EventHandler<LineProcessingInitialisingEventArgs> ProcessingInitialising;

        /// <summary>Raised as the profiles fill, and when they are complete.</summary>
        event EventHandler<ProcessingProgressEventArgs> ProgressChanged;

        /// <summary>Raised when processing has ended.</summary>
        event EventHandler<LineProcessingCompleteEventArgs> ProcessingComplete;

        /// <summary>
        /// Starts making a profile per element identified in the line.
        /// </summary>
        /// <param name="data">The linescan data.</param>
        /// <param name="settings">The processing's settings.</param>
        /// <returns>The profiles, filling as processing goes on.</returns>
        /// <exception cref="InvalidOperationException">No element is identified in the line.</exception>
        IReadOnlyList<IEdLinescan> StartProcessing(IEdLinescanAcquisitionData data, IEdMapProcessingSettings settings);

        /// <summary>
        /// Cancels processing and waits for it to end.
        /// </summary>
        void CancelProcessing();
    }

    /// <summary>
    /// Makes element profiles from the counts in a window around each element's line.
    /// </summary>
    public interface IEdLineWindowIntegralProcessor : IEdLineProcessor
    {
    }

    /// <summary>
    /// Makes element profiles from a filtered least squares fit of the elements' lines.
    /// </summary>
    public interface IEdLineFLSProcessor : IEdLineProcessor
    {
    }
}

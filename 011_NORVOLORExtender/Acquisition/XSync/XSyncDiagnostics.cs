using System;

namespace NORVOLOR.Extender.Acquisition.XSync
{
    /// <summary>
    /// The state of the synchronisation with the microscope's scan.
    /// </summary>
    public enum SynchronizationStates
    {
        /// <summary>No acquisition runs.</summary>
        Idle,

        /// <summary>The acquisition follows the scan.</summary>
        Synchronized,

        /// <summary>The scan is paused.</summary>
        Paused
    }

    /// <summary>
    /// The counters of an XSync acquisition.
    /// </summary>
    public interface IXSyncDiagnostics
    {
        /// <summary>Gets the frames scanned.</summary>
        uint FrameCount { get; }

        /// <summary>Gets the lines scanned of the current frame.</summary>
        ushort LineCount { get; }

        /// <summary>Gets the pixels scanned.</summary>
        uint PixelCount { get; }

        /// <summary>Gets the synchronisation's state.</summary>
        SynchronizationStates SynchronizationStates { get; }
    }

    /// <summary>
    /// Raised when a frame has been scanned.
    /// </summary>
    public class FrameCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FrameCompletedEventArgs"/> class.
        /// </summary>
        /// <param name="frameNumber">The frames scanned so far.</param>
        public FrameCompletedEventArgs(int frameNumber)
        {
            FrameNumber = frameNumber;
        }

        /// <summary>Gets the frames scanned so far.</summary>
        public int FrameNumber { get; }
    }

    /// <summary>
    /// Raised when the acquisition pauses with the scan.
    /// </summary>
    public class PauseScanEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Raised when the acquisition resumes with the scan.
    /// </summary>
    public class ResumeScanEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Diagnostics at one moment.
    /// </summary>
    internal sealed class XSyncDiagnostics : IXSyncDiagnostics
    {
        public XSyncDiagnostics(uint frameCount, ushort lineCount, uint pixelCount, SynchronizationStates state)
        {
            FrameCount = frameCount;
            LineCount = lineCount;
            PixelCount = pixelCount;
            SynchronizationStates = state;
        }

        /// <inheritdoc />
        public uint FrameCount { get; }

        /// <inheritdoc />
        public ushort LineCount { get; }

        /// <inheritdoc />
        public uint PixelCount { get; }

        /// <inheritdoc />
        public SynchronizationStates SynchronizationStates { get; }
    }
}

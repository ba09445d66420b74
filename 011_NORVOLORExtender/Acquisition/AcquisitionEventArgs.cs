using System;

namespace NORVOLOR.Extender.Acquisition
{
    /// <summary>
    /// Raised before an acquisition starts, with the data it will fill.
    /// </summary>
    /// <typeparam name="T">The acquired data.</typeparam>
    public class AcquisitionStartingEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionStartingEventArgs{T}"/> class.
        /// </summary>
        /// <param name="value">The data the acquisition will fill.</param>
        public AcquisitionStartingEventArgs(T value)
        {
            Value = value;
        }

        /// <summary>
        /// Gets the data the acquisition will fill.
        /// </summary>
        public T Value { get; }
    }

    /// <summary>
    /// Raised when an acquisition has started.
    /// </summary>
    /// <typeparam name="T">The acquired data.</typeparam>
    public class AcquisitionStartedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionStartedEventArgs{T}"/> class.
        /// </summary>
        /// <param name="value">The data being acquired.</param>
        public AcquisitionStartedEventArgs(T value)
        {
            Value = value;
        }

        /// <summary>
        /// Gets the data being acquired.
        /// </summary>
        public T Value { get; }
    }

    /// <summary>
    /// Raised when an acquisition has finished, whether it ran to its end, was stopped or failed.
    /// </summary>
    public class AcquisitionFinishedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionFinishedEventArgs"/> class.
        /// </summary>
        /// <param name="error">The failure, or null.</param>
        public AcquisitionFinishedEventArgs(Exception error)
        {
            Error = error;
        }

        /// <summary>
        /// Gets a value indicating whether the acquisition finished without failing.
        /// </summary>
        public bool Success
        {
            get { return Error == null; }
        }

        /// <summary>
        /// Gets the failure, or null.
        /// </summary>
        public Exception Error { get; }
    }

    /// <summary>
    /// Raised when an acquisition has finished, with its data.
    /// </summary>
    /// <typeparam name="T">The acquired data.</typeparam>
    public class AcquisitionFinishedEventArgs<T> : AcquisitionFinishedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionFinishedEventArgs{T}"/> class.
        /// </summary>
        /// <param name="value">The acquired data.</param>
        /// <param name="error">The failure, or null.</param>
        public AcquisitionFinishedEventArgs(T value, Exception error)
            : base(error)
        {
            Value = value;
        }

        /// <summary>
        /// Gets the acquired data.
        /// </summary>
        public T Value { get; }
    }
}

using System;

namespace NORVOLOR.Extender.Acquisition
{
    /// <summary>
    /// Thrown when an acquisition cannot start, for example while the hardware is in use.
    /// </summary>
    [Serializable]
    public class AcquisitionStartException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionStartException"/> class.
        /// </summary>
        /// <param name="message">Why the acquisition cannot start.</param>
        /// <param name="innerException">The hardware's failure, or null.</param>
        public AcquisitionStartException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}

using System;

namespace NORVOLOR.Extender.DetectorControl
{
    /// <summary>
    /// Thrown when a detector refuses a command.
    /// </summary>
    [Serializable]
    public class DetectorControlException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DetectorControlException"/> class.
        /// </summary>
        /// <param name="message">Why the command was refused.</param>
        /// <param name="innerException">The device's refusal.</param>
        public DetectorControlException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

using System;

namespace NORVOLOR.Extender
{
    /// <summary>
    /// Thrown when the licence does not enable an Extender module.
    /// </summary>
    [Serializable]
    public class LicenseCheckException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseCheckException"/> class.
        /// </summary>
        /// <param name="message">What is not licensed.</param>
        public LicenseCheckException(string message)
            : base(message)
        {
        }
    }
}

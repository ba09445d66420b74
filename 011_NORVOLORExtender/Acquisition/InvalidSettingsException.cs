using System;
using System.Collections.Generic;

namespace NORVOLOR.Extender.Acquisition
{
    /// <summary>
    /// Thrown when acquisition settings ask for what the hardware cannot do.
    /// </summary>
    [Serializable]
    public class InvalidSettingsException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidSettingsException"/> class.
        /// </summary>
        /// <param name="errors">What is wrong with the settings.</param>
        public InvalidSettingsException(IEnumerable<string> errors)
            : this(new ValidationResults(errors))
        {
        }

        private InvalidSettingsException(ValidationResults results)
            : base(string.Join(" ", results.ValidationErrors))
        {
            ValidationResults = results;
        }

        /// <summary>
        /// Gets what is wrong with the settings.
        /// </summary>
        public ValidationResults ValidationResults { get; }
    }
}

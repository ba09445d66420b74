using System.Collections.Generic;
using System.Linq;

namespace NORVOLOR.Extender
{
    /// <summary>
    /// The outcome of checking settings: valid when there is no error.
    /// </summary>
    public class ValidationResults
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationResults"/> class.
        /// </summary>
        /// <param name="validationErrors">What is wrong; empty if nothing.</param>
        public ValidationResults(IEnumerable<string> validationErrors)
        {
            ValidationErrors = validationErrors.ToList().AsReadOnly();
        }

        /// <summary>Gets a value indicating whether the settings are valid.</summary>
        public bool IsValid
        {
            get { return !ValidationErrors.Any(); }
        }

        /// <summary>Gets what is wrong with the settings.</summary>
        public IEnumerable<string> ValidationErrors { get; }
    }

    /// <summary>
    /// An event's value.
    /// </summary>
    /// <typeparam name="T">The value's type.</typeparam>
    public class EventArgs<T> : System.EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventArgs{T}"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public EventArgs(T value)
        {
            Value = value;
        }

        /// <summary>Gets the value.</summary>
        public T Value { get; }
    }
}

using System;
using System.Globalization;
using System.Runtime.Serialization;

using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

using Newtonsoft.Json;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
    /// <summary>
    /// Describes a range.
    /// </summary>
    /// <typeparam name="T">
    /// The type that the range describes.
    /// </typeparam>
    [DataContract(Name = "CapabilityRange", Namespace = "http://vendor.example/saturn/common/capabilities")]
    public class CapabilityRange<T> : ICapabilityRange<T>, ICapabilityValidator where T : IComparable
    {
        /// <summary>
        /// The type of the lower bound.
        /// </summary>
        private const RangeBoundaryType LowerBoundType = RangeBoundaryType.Inclusive;

        /// <summary>
        /// The type of the upper bound.
        /// </summary>
        private const RangeBoundaryType UpperBoundType = RangeBoundaryType.Inclusive;

        /// <summary>
        /// Initializes a new instance of the <see cref="CapabilityRange{T}"/> class.
        /// </summary>
        [JsonConstructor]
        private CapabilityRange()
        {
            // Json.NET uses this constructor; write access defaults to WhenIdle, like the
            // two-argument constructor, and Min and Max stay default(T) until set from the
            // payload.
            WriteAccess = WriteAccess.WhenIdle;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CapabilityRange{T}"/> class.
        /// </summary>
        /// <param name="min">Min value.</param>
        /// <param name="max">Max value.</param>
        public CapabilityRange(T min, T max)
            : this(min, max, WriteAccess.WhenIdle)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CapabilityRange{T}"/> class.
        /// </summary>
        /// <param name="min">Minimum value.</param>
        /// <param name="max">Maximum value.</param>
        /// <param name="writeAccess">Write access.</param>
        public CapabilityRange(T min, T max, WriteAccess writeAccess)
        {
            // Bounds passed in reverse are swapped, so these constructors always leave Min <= Max;
            // e.g. (10, 2) gives Min 2 and Max 10.
            if (min.CompareTo(max) <= 0)
            {
                Min = min;
                Max = max;
            }
            else
            {
                Min = max;
                Max = min;
            }

            WriteAccess = writeAccess;
        }

        /// <summary>
        /// Gets or sets the write access.
        /// </summary>
        [DataMember]
        public WriteAccess WriteAccess { get; private set; }

        /// <summary>
        /// Gets the minimum value in the range.
        /// </summary>
        [DataMember]
        public T Min { get; private set; }

        /// <summary>
        /// Gets the maximum value in the range.
        /// </summary>
        [DataMember]
        public T Max { get; private set; }

        /// <summary>
        /// Describes the valid range as text.
        /// </summary>
        /// <returns>A text naming the lower and upper bound.</returns>
        public string ToValidRangeString()
        {
            // Invariant culture keeps the text the same on every machine, e.g. "Valid range is 0.5
            // to 10." for a double range.
            return string.Format(CultureInfo.InvariantCulture, "Valid range is {0} to {1}.", Min, Max);
        }

        /// <summary>
        /// Checks whether a value is in the range.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>True if the value is within the range false otherwise.</returns>
        public bool Contains(T value)
        {
            // Both bounds are inclusive: with Min 2 and Max 10, both 2 and 10 are contained.
            // CompareTo is called on value, so a null value throws.
            return value.CompareTo(Min) >= 0 && value.CompareTo(Max) <= 0;
        }

        /// <summary>
        /// Gets a validator for validation values against the range.
        /// </summary>
        /// <returns>
        /// A RangeValidator.
        /// </returns>
        public Validator GetValidator()
        {
            // The default message names the bounds, taken from ToValidRangeString.
            return GetRangeValidator(ToValidRangeString());
        }

        /// <summary>
        /// Gets a validator for validation values against the range.
        /// </summary>
        /// <param name="errorMessage">
        /// The error Message.
        /// </param>
        /// <returns>
        /// A RangeValidator.
        /// </returns>
        public Validator GetValidator(string errorMessage)
        {
            // The same range validator as the parameterless overload, with only the message
            // changed.
            return GetRangeValidator(errorMessage);
        }

        /// <summary>
        /// Gets the range validator.
        /// </summary>
        /// <typeparam name="U">
        /// The range type
        /// </typeparam>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>
        /// The range validator.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Naming",
            "CA1715:IdentifiersShouldHaveCorrectPrefix",
            MessageId = "T",
            Justification = "Nope is correct")]
        public Validator GetPropertyValidator<U>(string propertyName)
        {
            // Wraps the range validator so that it checks the named property of an object of type
            // U.
            return new PropertyValueValidator<U>(propertyName, GetValidator());
        }

        /// <summary>
        /// Gets the range validator.
        /// </summary>
        /// <typeparam name="U">
        /// The range type
        /// </typeparam>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns>
        /// The range validator.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Naming",
            "CA1715:IdentifiersShouldHaveCorrectPrefix",
            MessageId = "T",
            Justification = "Nope is correct")]
        public Validator GetPropertyValidator<U>(string propertyName, string errorMessage)
        {
            // Builds the range validator directly with the given message; the result matches
            // GetValidator(errorMessage).
            return new PropertyValueValidator<U>(propertyName, GetRangeValidator(errorMessage));
        }

        /// <summary>
        /// Gets the range validator.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        /// <returns>The range validator.</returns>
        private RangeValidator<T> GetRangeValidator(string errorMessage)
        {
            // Both boundary types are the inclusive constants, so this validator accepts exactly
            // the values Contains accepts.
            return new RangeValidator<T>(Min, LowerBoundType, Max, UpperBoundType, errorMessage);
        }
    }
}

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Validators;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Validators.Results
{
    using System;
    using System.Globalization;

    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

    /// <summary>
    /// Represents the result of running the <see cref="RangeChecker{T}"/> that
    /// implements the actualy validation logic..
    /// </summary>
    /// <typeparam name="T">Type of value.</typeparam>
    /// <seealso cref="RangeChecker{T}"/> for more details about the actual
    /// validation logic.
    /// <seealso cref="RangeValidator{T}"/> for more details on the usage of ranges.
    [Serializable]
    public class PropertyObjectRangeValidationResult<T> : ValidationResult where T : IComparable
    {
        /// <summary>
        /// The bounds are copied from the checker at this point, so the result keeps the range even
        /// after the validator builds a new checker on its next run.
        /// </summary>
        public PropertyObjectRangeValidationResult(string message, object target, PropertyPath key, string tag, T value, RangeChecker<T> rangeChecker, Validator validator)
            : base(message, target, (string)key, tag, validator)
        {
            // The key is converted to a string for the base class before this null check runs.
            if (key == null)
                throw new ArgumentNullException("key");
            if (rangeChecker == null)
                throw new ArgumentNullException("rangeChecker");

            Value = value;
            LowerBound = rangeChecker.LowerBound;
            LowerBoundType = rangeChecker.LowerBoundType;
            UpperBound = rangeChecker.UpperBound;
            UpperBoundType = rangeChecker.UpperBoundType;
        }

        /// <summary>
        /// Gets the lower bound of the validation range.
        /// </summary>
        public T LowerBound { get; private set; }
        /// <summary>
        /// Gets the type of the lower boundary.
        /// </summary>
        public RangeBoundaryType LowerBoundType { get; private set; }
        /// <summary>
        /// Gets the upper boundary of the validation range.
        /// </summary>
        public T UpperBound { get; private set; }
        /// <summary>
        /// Gets the type of the upper boundary.
        /// </summary>
        public RangeBoundaryType UpperBoundType { get; private set; }
        /// <summary>
        /// Gets the instance being range checked.
        /// </summary>
        public T Value { get; private set; }

        /// <summary>
        /// Gives the comparison sign used between bound and value in ToString, so an inclusive
        /// range prints as "0 &lt;= 5 &lt;= 10".
        /// </summary>
        private static string RangeBoundaryTypeToString(RangeBoundaryType rangeBoundaryType)
        {
            switch (rangeBoundaryType)
            {
                case RangeBoundaryType.Exclusive:
                    return "<";
                case RangeBoundaryType.Inclusive:
                    return "<=";
                case RangeBoundaryType.Ignore:
                    return "<ignored>";
                default:
                    return "?";
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "PropertyObjectRangeValidationResult: {0}, key: {1}, {2} {3} {4} {5} {6}", Message, Key, LowerBound, RangeBoundaryTypeToString(LowerBoundType), Value, RangeBoundaryTypeToString(UpperBoundType), UpperBound);
        }
    }
}

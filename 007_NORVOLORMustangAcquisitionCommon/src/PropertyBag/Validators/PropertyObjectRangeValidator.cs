namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Validators
{
    using System;
    using System.Globalization;
    using WriteCollection;
    using Results;

    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

// ReSharper disable DoNotCallOverridableMethodsInConstructor

    /// <summary>
    /// Validates if   and T property object value falls in a specified range.
    /// </summary>
    /// <typeparam name="T">Type of value.</typeparam>
    public class PropertyObjectRangeValidator<T> : ValueValidator, IPropertyObjectValidator where T : IComparable
    {
        /// <summary>
        /// Built on the first call to DoValidate that reaches the range check, so the bound
        /// properties and GetMessage fail with a null reference before then.
        /// </summary>
        private RangeChecker<T> rangeChecker;
        private PropertyPath lowerBoundPropertyId;
        private PropertyPath upperBoundPropertyId;
        private T lowerBoundValue;
        private T upperBoundValue;
        private RangeBoundaryType lowerBoundType;
        private RangeBoundaryType upperBoundType;
        /// <summary>
        /// Both flags stay false for the constructor with two fixed values, so only fixed bounds
        /// are used there.
        /// </summary>
        private bool usePropertyForLower, usePropertyForUpper;

        /// <summary>
        /// initializes a new instance of the PropertyObjectRangeValidator class.
        /// </summary>
        /// <param name="lowerBound">lower bound of the range</param>
        /// <param name="lowerBoundType">type of the left boundary</param>
        /// <param name="upperBound">upper bound of the range</param>
        /// <param name="upperBoundType">type of the right boundary</param>
        public PropertyObjectRangeValidator(T lowerBound, RangeBoundaryType lowerBoundType, T upperBound, RangeBoundaryType upperBoundType)
            : this("Not in range {1} .. {2}")
        {
            // The chained constructor only sets the template, so the fixed bounds are copied here,
            // after it runs.
            lowerBoundValue = lowerBound;
            this.lowerBoundType = lowerBoundType;
            upperBoundValue = upperBound;
            this.upperBoundType = upperBoundType;
        }

        /// <summary>
        /// Create an instance of the validator using upper bound from the 
        /// current property value.
        /// </summary>
        /// <param name="lowerBound">
        /// lower bound of the range
        /// </param>
        /// <param name="lowerBoundType">
        /// type of the left boundary
        /// </param>
        /// <param name="upperBound">current property object path</param>
        /// <param name="upperBoundType">
        /// tyep of the right boundary
        /// </param>
        public PropertyObjectRangeValidator(PropertyPath lowerBound, RangeBoundaryType lowerBoundType, T upperBound, RangeBoundaryType upperBoundType)
            : base("{1} not in range. {2}", null, false)
        {
            // The lower bound is read from the bag at validation time and the upper bound is
            // fixed.
            lowerBoundPropertyId = lowerBound;
            this.lowerBoundType = lowerBoundType;
            upperBoundValue = upperBound;
            this.upperBoundType = upperBoundType;
            usePropertyForLower = true;
        }

        /// <summary>
        /// Create an instance of the validator using lower bound from the 
        /// current property value
        /// </summary>
        /// <param name="lowerBound">lower bound of the range</param>
        /// <param name="lowerBoundType">type of the left boundary</param>
        /// <param name="upperBound">upper bound of the range (current property object path)</param>
        /// <param name="upperBoundType">tyep of the right boundary</param>
        public PropertyObjectRangeValidator(T lowerBound, RangeBoundaryType lowerBoundType, PropertyPath upperBound, RangeBoundaryType upperBoundType)
            : base("{1} not in range. {2}", null, false)
        {
            // The lower bound is fixed and the upper bound is read from the bag at validation
            // time.
            lowerBoundValue = lowerBound;
            this.lowerBoundType = lowerBoundType;
            upperBoundPropertyId = upperBound;
            this.upperBoundType = upperBoundType;
            usePropertyForUpper = true;
        }
        /// <summary>
        /// Create an instance of the validator using upper bound from the 
        /// current property value.
        /// </summary>
        /// <param name="lowerBound">lower bound of the range (current property object path)</param>
        /// <param name="lowerBoundType">type of the left boundary</param>
        /// <param name="upperBound">upper bound of the range (current property object path)</param>
        /// <param name="upperBoundType">tyep of the right boundary</param>
        public PropertyObjectRangeValidator(PropertyPath lowerBound, RangeBoundaryType lowerBoundType, PropertyPath upperBound, RangeBoundaryType upperBoundType)
            : base("{1} not in range. {2}", null, false)
        {
            // Both bounds are read from the bag at validation time.
            lowerBoundPropertyId = lowerBound;
            this.lowerBoundType = lowerBoundType;
            upperBoundPropertyId = upperBound;
            this.upperBoundType = upperBoundType;
            usePropertyForLower = true;
            usePropertyForUpper = true;
        }

        /// <summary>
        /// initializes a new instance of the PropertyObjectRangeValidator class with a message template.
        /// </summary>
        /// <param name="messageTemplate">messageTemplate to use when logging failure results</param>
        public PropertyObjectRangeValidator(
            string messageTemplate)
            : this(messageTemplate, false)
        {
        }

        /// <summary>
        /// initializes a new instance of the PropertyObjectRangeValidator class with a message template, and a value that indicates whether the result of the validation should be negated.
        /// </summary>
        /// <param name="messageTemplate">messageTemplate to use when logging failure results</param>
        /// <param name="negated">A <see langword="true"/> value indicates that the object must not fall in the range; otherwise a <see langword="false"/> value.</param>
        public PropertyObjectRangeValidator(string messageTemplate, bool negated)
            : base(messageTemplate, null, negated)
        {
        }

        /// <summary>
        /// Validates if <paramref name="objectToValidate"/> is in the specified range.
        /// </summary>
        /// <param name="objectToValidate">Value to validate.</param>
        /// <param name="currentTarget">The object on which the validation is performed. This is used in the evaluation of the '$this' expressions.</param>
        /// <param name="key">Key to use when logging failure results.</param>
        /// <param name="validationResults">The validation result.</param>
        public override void DoValidate(object objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            // The framework passes the collection as the object and the bag as the target;
            // anything else is rejected here.
            var collection = objectToValidate as PropertyObjectCollection;
            if (collection == null)
                throw new ArgumentException("objectToValidate should be of type PropertyObjectCollection");
            var bag = currentTarget as IPropertyBag;
            if (bag == null)
                throw new ArgumentException("currentTarget should be of type IPropertyBag");
            // The key is turned into a property path by an explicit conversion and used as the
            // path of the checked value.
            DoValidate((PropertyPath)key, bag, collection, validationResults);
        }

        /// <summary>
        /// Gets the messages from the string template with the preset rangechecker attributes
        /// </summary>
        /// <param name="objectToValidate">The target</param>
        /// <param name="key">the key</param>
        /// <returns>constructed message</returns>
        protected override string GetMessage(object objectToValidate, string key)
        {
            // Positions {3} to {6} hold the bounds and boundary types; the default template only
            // uses {1} and {2}.
            return string.Format(CultureInfo.CurrentCulture, MessageTemplate, objectToValidate, key, Tag, rangeChecker.LowerBound, rangeChecker.LowerBoundType, rangeChecker.UpperBound, rangeChecker.UpperBoundType);
        }

        /// <summary>
        /// Gets LowerBound of the range.
        /// </summary>
        /// <value>The smallest value in the range.</value>
        /// <remarks>If IgnoreLowerBound is true this returns default(T)</remarks>
        public T LowerBound { get { return rangeChecker.LowerBound; } }

        /// <summary>
        /// Gets LowerBoundType of the RangeChecker
        /// </summary>
        /// <value>
        /// whether or not the bound is inclusive.
        /// </value>
        public RangeBoundaryType LowerBoundType { get { return rangeChecker.LowerBoundType; } }

        /// <summary>
        /// Gets the range checker.
        /// </summary>
        /// <value>The range checker.</value>
        public RangeChecker<T> RangeChecker { get { return rangeChecker; } }

        /// <summary>
        /// Gets UpperBound of the range.
        /// </summary>
        /// <value>The largest value of the range.</value>
        /// <remarks>If IgnoreUpperBound is true this returns default(T)</remarks>
        public T UpperBound { get { return rangeChecker.UpperBound; } }

        /// <summary>
        /// Gets UpperBoundType of the RangeChecker.
        /// </summary>
        /// <value>
        /// whether or not the bound is inclusive.
        /// </value>
        public RangeBoundaryType UpperBoundType { get { return rangeChecker.UpperBoundType; } }
        /// <summary>
        /// Validates if <paramref name="bag"/> is in the specified range.
        /// </summary>
        public void DoValidate(PropertyPath propertyPath, IPropertyBag bag, PropertyObjectCollection collection, ValidationResults validationResults)
        {
            if (propertyPath == null)
                throw new ArgumentNullException("propertyPath");
            if (bag == null)
                throw new ArgumentNullException("bag");
            if (validationResults == null)
                throw new ArgumentNullException("validationResults");

            // Bounds read from properties come from the pending collection first and the bag
            // second, with T as the target type.
            T lowerBound;
            if (usePropertyForLower)
                lowerBound = PropertyObjectValidator.GetValue<T>(lowerBoundPropertyId, bag, collection);
            else
                lowerBound = lowerBoundValue;

            T upperBound;
            if (usePropertyForUpper)
                upperBound = PropertyObjectValidator.GetValue<T>(upperBoundPropertyId, bag, collection);
            else
                upperBound = upperBoundValue;

            // If lowerBound is greater than upperBound, don't validate
            if (lowerBound.CompareTo(upperBound) <= 0)
            {
                // A new checker is built on every call, so the bounds reported afterwards are
                // those of the last run.
                rangeChecker = new RangeChecker<T>(lowerBound, lowerBoundType, upperBound, upperBoundType);

                T value = PropertyObjectValidator.GetValue<T>(propertyPath, bag, collection);

                // A failure is added when the value is out of range and not negated, or in range
                // and negated.
                if (!rangeChecker.IsInRange(value) != Negated)
                {
                    var result = new PropertyObjectRangeValidationResult<T>(GetMessage(collection, propertyPath.ToString()), collection, propertyPath, Tag, value, rangeChecker, this);
                    validationResults.AddResult(result);
                }
            }
        }

        /// <summary>
        /// Gets the message template to use when logging a validation failure in the case that the validator is not negated.
        /// </summary>
        protected override string DefaultNegatedMessageTemplate { get { return string.Empty; } }

        /// <summary>
        /// Gets the message template to use when logging a validation failure in the case that the validator is negated.
        /// </summary>
        protected override string DefaultNonNegatedMessageTemplate { get { return string.Empty; } }
    }
}

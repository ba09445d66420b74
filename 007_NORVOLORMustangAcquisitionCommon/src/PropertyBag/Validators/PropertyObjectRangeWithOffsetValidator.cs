namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Validators
{
    using System;
    using System.Globalization;
    using WriteCollection;

    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

// ReSharper disable DoNotCallOverridableMethodsInConstructor

    /// <summary>
    /// An property object value object that is tested relative to an offset property object value object
    /// valid T, min, offset property object. T, max offset property object)
    /// </summary>
    public class PropertyObjectRangeWithOffsetValidator : ValueValidator, IPropertyObjectValidator
    {
        /// <summary>
        /// Built on the first call to DoValidate that reaches the range check, so LowerBound,
        /// UpperBound, their types and GetMessage all read this field and fail with a null
        /// reference before then.
        /// </summary>
        private RangeChecker<double> rangeChecker;
        private PropertyPath offsetPropertyId;
        private PropertyPath lowerBoundPropertyId;
        private PropertyPath upperBoundPropertyId;
        /// <summary>
        /// Used only when usePropertyForLower is false; otherwise the lower bound is read from
        /// lowerBoundPropertyId at each validation.
        /// </summary>
        private double lowerBoundValue;
        private double upperBoundValue;
        private RangeBoundaryType lowerBoundType;
        private RangeBoundaryType upperBoundType;
        /// <summary>
        /// Both flags stay false for the constructors taking two fixed doubles, so only the offset
        /// is read from the bag there.
        /// </summary>
        private bool usePropertyForLower, usePropertyForUpper;
        /// <summary>
        /// initializes a new instance of the PropertyObjectRangeValidator class.
        /// </summary>
        /// <param name="offset">The value to offset the lower and upper bounds by (value of property object)</param>
        /// <param name="lowerBound">lower bound of the range (value of property object)</param>
        /// <param name="lowerBoundType">type of the left boundary</param>
        /// <param name="upperBound">upper bound of the range (value of property object)</param>
        /// <param name="upperBoundType">type of the right boundary</param>
        public PropertyObjectRangeWithOffsetValidator(PropertyPath offset, double lowerBound, RangeBoundaryType lowerBoundType, double upperBound, RangeBoundaryType upperBoundType)
            : this(offset, lowerBound, lowerBoundType, upperBound, upperBoundType, "Not in range {1} .. {2}")
        {
        }
        /// <summary>
        /// Create an instance of the validator using lower bound from the 
        /// current property value and upperbound away from the current 
        /// property value.
        /// </summary>
        /// <param name="offset">The value to offset the lower and upper bounds by (value of property object)</param>
        /// <param name="lowerBound">lower bound of the range (current property object path)</param>
        /// <param name="lowerBoundType">type of the left boundary</param>
        /// <param name="upperBound">The PropertyObjectRangeValidator upperbound is calculated from the current property object plus/minus this absolute amount</param>
        /// <param name="upperBoundType">tyep of the right boundary</param>
        public PropertyObjectRangeWithOffsetValidator(PropertyPath offset, PropertyPath lowerBound, RangeBoundaryType lowerBoundType, double upperBound, RangeBoundaryType upperBoundType)
            : base("{1} not in range. {2}", null, false)
        {
            // The lower bound is read from the bag and the upper bound is fixed; both get the
            // offset added at validation time.
            offsetPropertyId = offset;
            lowerBoundPropertyId = lowerBound;
            this.lowerBoundType = lowerBoundType;
            upperBoundValue = upperBound;
            this.upperBoundType = upperBoundType;
            usePropertyForLower = true;
        }

        /// <summary>
        /// Create an instance of the validator using upper bound from the 
        /// current property value and lowerbound away from the current 
        /// property value.
        /// </summary>
        /// <param name="offset">The value to offset the lower and upper bounds by (value of property object)</param>
        /// <param name="lowerBound">The PropertyObjectRangeValidator lowerbound is calculated from the current property object plus/minus this absolute amount</param>
        /// <param name="lowerBoundType">type of the left boundary</param>
        /// <param name="upperBound">upper bound of the range (current property object path)</param>
        /// <param name="upperBoundType">tyep of the right boundary</param>
        public PropertyObjectRangeWithOffsetValidator(PropertyPath offset, double lowerBound, RangeBoundaryType lowerBoundType, PropertyPath upperBound, RangeBoundaryType upperBoundType)
            : base("{1} not in range. {2}", null, false)
        {
            // The lower bound is fixed and the upper bound is read from the bag; both get the
            // offset added at validation time.
            offsetPropertyId = offset;
            lowerBoundValue = lowerBound;
            this.lowerBoundType = lowerBoundType;
            upperBoundPropertyId = upperBound;
            this.upperBoundType = upperBoundType;
            usePropertyForUpper = true;
        }
        /// <summary>
        /// Create an instance of the validator using upper bound and lower bounds
        /// from the current property value.
        /// </summary>
        /// <param name="offset">The value to offset the lower and upper bounds by (value of property object)</param>
        /// <param name="lowerBound">lower bound of the range (current property object path)</param>
        /// <param name="lowerBoundType">type of the left boundary</param>
        /// <param name="upperBound">upper bound of the range (current property object path)</param>
        /// <param name="upperBoundType">tyep of the right boundary</param>
        public PropertyObjectRangeWithOffsetValidator(PropertyPath offset, PropertyPath lowerBound, RangeBoundaryType lowerBoundType, PropertyPath upperBound, RangeBoundaryType upperBoundType)
            : base("{1} not in range. {2}", null, false)
        {
            // Both bounds are read from the bag at validation time, so the range follows whatever
            // those properties hold then.
            offsetPropertyId = offset;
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
        /// <param name="offset">The value to offset the lower and upper bounds by (value of property object)</param>
        /// <param name="lowerBound">lower bound of the range</param>
        /// <param name="lowerBoundType">type of the left boundary</param>
        /// <param name="upperBound">upper bound of the range</param>
        /// <param name="upperBoundType">type of the right boundary</param>
        /// <param name="messageTemplate">messageTemplate to use when logging failure results</param>
        public PropertyObjectRangeWithOffsetValidator(PropertyPath offset, double lowerBound, RangeBoundaryType lowerBoundType, double upperBound, RangeBoundaryType upperBoundType, string messageTemplate)
            : this(offset, lowerBound, lowerBoundType, upperBound, upperBoundType, messageTemplate, false)
        {
        }

        /// <summary>
        /// initializes a new instance of the PropertyObjectRangeValidator class with a message template, and a value that indicates whether the result of the validation should be negated.
        /// </summary>
        /// <param name="offset">The value to offset the lower and upper bounds by (value of property object)</param>
        /// <param name="lowerBound">lower bound of the range</param>
        /// <param name="lowerBoundType">type of the left boundary</param>
        /// <param name="upperBound">upper bound of the range</param>
        /// <param name="upperBoundType">type of the right boundary</param>
        /// <param name="messageTemplate">messageTemplate to use when logging failure results</param>
        /// <param name="negated">A <see langword="true"/> value indicates that the object must not fall in the range; otherwise a <see langword="false"/> value.</param>
        public PropertyObjectRangeWithOffsetValidator(PropertyPath offset, double lowerBound, RangeBoundaryType lowerBoundType, double upperBound, RangeBoundaryType upperBoundType, string messageTemplate, bool negated)
            : base(messageTemplate, null, negated)
        {
            // The offset is still a property path, so even with fixed bounds the range moves with
            // the offset value at each validation.
            offsetPropertyId = offset;
            lowerBoundValue = lowerBound;
            this.lowerBoundType = lowerBoundType;
            upperBoundValue = upperBound;
            this.upperBoundType = upperBoundType;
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
            // The framework passes the collection as the object and the bag as the target, so a
            // call with them swapped fails here rather than later.
            var collection = objectToValidate as PropertyObjectCollection;
            if (collection == null)
                throw new ArgumentException("objectToValidate should be of type PropertyObjectCollection");
            var bag = currentTarget as IPropertyBag;
            if (bag == null)
                throw new ArgumentException("currentTarget should be of type IPropertyBag");

            // The key given by the framework is taken as the path of the value to check.
            DoValidate(new PropertyPath(key), bag, collection, validationResults);
        }

        /// <summary>
        /// Gets the messages from the string template with the preset rangechecker attributes
        /// </summary>
        /// <param name="objectToValidate">The target</param>
        /// <param name="key">the key</param>
        /// <returns>constructed message</returns>
        protected override string GetMessage(object objectToValidate, string key)
        {
            // Positions {3} to {6} hold the bounds already shifted by the offset and {7} holds the
            // offset path, so templates may use up to {7}; the default template only uses {1} and
            // {2}.
            return string.Format(CultureInfo.CurrentCulture, MessageTemplate, objectToValidate, key, Tag, rangeChecker.LowerBound, rangeChecker.LowerBoundType, rangeChecker.UpperBound, rangeChecker.UpperBoundType, offsetPropertyId);
        }

        /// <summary>
        /// Gets LowerBound of the range.
        /// </summary>
        /// <value>The smallest value in the range.</value>
        /// <remarks>If IgnoreLowerBound is true this returns default(T)</remarks>
        public double LowerBound { get { return rangeChecker.LowerBound; } }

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
        public RangeChecker<double> RangeChecker { get { return rangeChecker; } }

        /// <summary>
        /// Gets UpperBound of the range.
        /// </summary>
        /// <value>The largest value of the range.</value>
        /// <remarks>If IgnoreUpperBound is true this returns default(T)</remarks>
        public double UpperBound { get { return rangeChecker.UpperBound; } }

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
            // The collection may be null; values are then read only from the bag.
            if (propertyPath == null)
                throw new ArgumentNullException("propertyPath");
            if (bag == null)
                throw new ArgumentNullException("bag");
            if (validationResults == null)
                throw new ArgumentNullException("validationResults");

            // Each bound comes from the pending collection first and the bag second, so a bound
            // being written in the same batch is checked against its new value.
            double lower;
            if (usePropertyForLower)
                lower = PropertyObjectValidator.GetValue<double>(lowerBoundPropertyId, bag, collection);
            else
                lower = lowerBoundValue;

            double upper;
            if (usePropertyForUpper)
                upper = PropertyObjectValidator.GetValue<double>(upperBoundPropertyId, bag, collection);
            else
                upper = upperBoundValue;

            // Value of offset object path
            var offset = PropertyObjectValidator.GetValue<double>(offsetPropertyId, bag, collection);

            // If lower is greater than upper, don't validate
            if (lower.CompareTo(upper) <= 0)
            {
                // The offset is added to both bounds, so lower 0, upper 10 and offset 5 check the
                // value against 5 .. 15. Bounds are compared before the offset is added, which
                // does not change their order.
                rangeChecker = new RangeChecker<double>(offset + lower, lowerBoundType, offset + upper, upperBoundType);

                // The value itself is not shifted; only the range is.
                double value = PropertyObjectValidator.GetValue<double>(propertyPath, bag, collection);

                // A failure is added when the value is out of range and not negated, or in range
                // and negated.
                if (!rangeChecker.IsInRange(value) != Negated)
                {
                    // The path goes through its string form before being cast back, so the result
                    // holds a path built from that string.
                    var result = new NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Validators.Results.PropertyObjectRangeValidationResult<double>(GetMessage(collection, propertyPath.ToString()), collection, (PropertyPath)propertyPath.ToString(), Tag, value, rangeChecker, this);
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

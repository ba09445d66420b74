// Stand-in for the Validation Application Block, which isn't served here: the validators 007 builds
// (range, domain, string length, property value, and-composite), written from its callers.
namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// How a bound of a range is applied.
    /// </summary>
    public enum RangeBoundaryType
    {
        /// <summary>The bound is not checked.</summary>
        Ignore,

        /// <summary>The bound itself is in the range.</summary>
        Inclusive,

        /// <summary>The bound itself is outside the range.</summary>
        Exclusive,
    }

    /// <summary>
    /// Checks whether a value lies between two bounds.
    /// </summary>
    public class RangeChecker<T> where T : IComparable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RangeChecker{T}"/> class.
        /// </summary>
        public RangeChecker(T lowerBound, RangeBoundaryType lowerBoundType, T upperBound, RangeBoundaryType upperBoundType)
        {
            if (lowerBoundType != RangeBoundaryType.Ignore && upperBoundType != RangeBoundaryType.Ignore && lowerBound.CompareTo(upperBound) > 0)
            {
                throw new ArgumentOutOfRangeException("upperBound", "The upper bound is below the lower bound.");
            }

            LowerBound = lowerBound;
            LowerBoundType = lowerBoundType;
            UpperBound = upperBound;
            UpperBoundType = upperBoundType;
        }

        /// <summary>Gets the lower bound.</summary>
        public T LowerBound { get; private set; }

        /// <summary>Gets how the lower bound is applied.</summary>
        public RangeBoundaryType LowerBoundType { get; private set; }

        /// <summary>Gets the upper bound.</summary>
        public T UpperBound { get; private set; }

        /// <summary>Gets how the upper bound is applied.</summary>
        public RangeBoundaryType UpperBoundType { get; private set; }

        /// <summary>Checks whether the value lies in the range; null never does.</summary>
        public bool IsInRange(T target)
        {
            if (target == null)
            {
                return false;
            }

            var lower = target.CompareTo(LowerBound);
            var upper = target.CompareTo(UpperBound);
            return (LowerBoundType == RangeBoundaryType.Ignore || lower > 0 || (lower == 0 && LowerBoundType == RangeBoundaryType.Inclusive))
                && (UpperBoundType == RangeBoundaryType.Ignore || upper < 0 || (upper == 0 && UpperBoundType == RangeBoundaryType.Inclusive));
        }
    }

    /// <summary>
    /// A validator whose result can be negated, with a default template for each case.
    /// </summary>
    public abstract class ValueValidator : Validator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValueValidator"/> class.
        /// </summary>
        protected ValueValidator(string messageTemplate, string tag, bool negated)
            : base(messageTemplate, tag)
        {
            Negated = negated;
        }

        /// <summary>Gets a value indicating whether the check is negated.</summary>
        public bool Negated { get; private set; }

        /// <inheritdoc />
        protected override string DefaultMessageTemplate
        {
            get { return Negated ? DefaultNegatedMessageTemplate : DefaultNonNegatedMessageTemplate; }
        }

        /// <summary>Gets the default template of a negated check.</summary>
        protected abstract string DefaultNegatedMessageTemplate { get; }

        /// <summary>Gets the default template of a check that isn't negated.</summary>
        protected abstract string DefaultNonNegatedMessageTemplate { get; }
    }

    /// <summary>
    /// A validator of values of type <typeparamref name="T"/> whose result can be negated.
    /// </summary>
    public abstract class ValueValidator<T> : Validator<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValueValidator{T}"/> class.
        /// </summary>
        protected ValueValidator(string messageTemplate, string tag, bool negated)
            : base(messageTemplate, tag)
        {
            Negated = negated;
        }

        /// <summary>Gets a value indicating whether the check is negated.</summary>
        public bool Negated { get; private set; }

        /// <inheritdoc />
        protected override string DefaultMessageTemplate
        {
            get { return Negated ? DefaultNegatedMessageTemplate : DefaultNonNegatedMessageTemplate; }
        }

        /// <summary>Gets the default template of a negated check.</summary>
        protected abstract string DefaultNegatedMessageTemplate { get; }

        /// <summary>Gets the default template of a check that isn't negated.</summary>
        protected abstract string DefaultNonNegatedMessageTemplate { get; }

        /// <summary>Adds a failure when <paramref name="valid"/> differs from what <see cref="Negated"/> asks.</summary>
        protected void Check(bool valid, T objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            if (valid == Negated)
            {
                LogValidationResult(validationResults, GetMessage(objectToValidate, key), currentTarget, key);
            }
        }
    }

    /// <summary>
    /// Checks that a value lies in a range.
    /// </summary>
    public class RangeValidator<T> : ValueValidator<T> where T : IComparable
    {
        private readonly RangeChecker<T> rangeChecker;

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeValidator{T}"/> class.
        /// </summary>
        public RangeValidator(T lowerBound, RangeBoundaryType lowerBoundType, T upperBound, RangeBoundaryType upperBoundType, string messageTemplate)
            : base(messageTemplate, null, false)
        {
            rangeChecker = new RangeChecker<T>(lowerBound, lowerBoundType, upperBound, upperBoundType);
        }

        /// <inheritdoc />
        protected override void DoValidate(T objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            Check(rangeChecker.IsInRange(objectToValidate), objectToValidate, currentTarget, key, validationResults);
        }

        /// <summary>Formats the message: {3} to {6} are the bounds and their types.</summary>
        protected override string GetMessage(object objectToValidate, string key)
        {
            return string.Format(CultureInfo.CurrentCulture, MessageTemplate, objectToValidate, key, Tag, rangeChecker.LowerBound, rangeChecker.LowerBoundType, rangeChecker.UpperBound, rangeChecker.UpperBoundType);
        }

        /// <inheritdoc />
        protected override string DefaultNegatedMessageTemplate
        {
            get { return "The value must not fall within the range \"{3}\" ({4}) - \"{5}\" ({6})."; }
        }

        /// <inheritdoc />
        protected override string DefaultNonNegatedMessageTemplate
        {
            get { return "The value must fall within the range \"{3}\" ({4}) - \"{5}\" ({6})."; }
        }
    }

    /// <summary>
    /// Checks that a value is one of a set.
    /// </summary>
    public class DomainValidator<T> : ValueValidator<T>
    {
        private readonly List<T> domain;

        /// <summary>
        /// Initializes a new instance of the <see cref="DomainValidator{T}"/> class.
        /// </summary>
        public DomainValidator(IEnumerable<T> domain, string messageTemplate, bool negated)
            : base(messageTemplate, null, negated)
        {
            if (domain == null)
            {
                throw new ArgumentNullException("domain");
            }

            this.domain = domain.ToList();
        }

        /// <inheritdoc />
        protected override void DoValidate(T objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            Check(domain.Contains(objectToValidate), objectToValidate, currentTarget, key, validationResults);
        }

        /// <inheritdoc />
        protected override string DefaultNegatedMessageTemplate
        {
            get { return "The value must not be in the list of allowed values."; }
        }

        /// <inheritdoc />
        protected override string DefaultNonNegatedMessageTemplate
        {
            get { return "The value must be in the list of allowed values."; }
        }
    }

    /// <summary>
    /// Checks that a string is no longer than an upper bound; null fails.
    /// </summary>
    public class StringLengthValidator : ValueValidator<string>
    {
        private readonly RangeChecker<int> rangeChecker;

        /// <summary>
        /// Initializes a new instance of the <see cref="StringLengthValidator"/> class.
        /// </summary>
        public StringLengthValidator(int upperBound)
            : base(null, null, false)
        {
            rangeChecker = new RangeChecker<int>(0, RangeBoundaryType.Ignore, upperBound, RangeBoundaryType.Inclusive);
        }

        /// <inheritdoc />
        protected override void DoValidate(string objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            Check(objectToValidate != null && rangeChecker.IsInRange(objectToValidate.Length), objectToValidate, currentTarget, key, validationResults);
        }

        /// <inheritdoc />
        protected override string GetMessage(object objectToValidate, string key)
        {
            return string.Format(CultureInfo.CurrentCulture, MessageTemplate, objectToValidate, key, Tag, rangeChecker.UpperBound);
        }

        /// <inheritdoc />
        protected override string DefaultNegatedMessageTemplate
        {
            get { return "The length of the value must be more than {3} characters."; }
        }

        /// <inheritdoc />
        protected override string DefaultNonNegatedMessageTemplate
        {
            get { return "The length of the value must be at most {3} characters."; }
        }
    }

    /// <summary>
    /// Runs a validator on one public property (or field) of a <typeparamref name="T"/>.
    /// </summary>
    public class PropertyValueValidator<T> : Validator
    {
        private readonly string propertyName;
        private readonly Validator propertyValueValidator;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyValueValidator{T}"/> class.
        /// </summary>
        public PropertyValueValidator(string propertyName, Validator propertyValueValidator)
            : base(null, null)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException("propertyName");
            }

            if (propertyValueValidator == null)
            {
                throw new ArgumentNullException("propertyValueValidator");
            }

            this.propertyName = propertyName;
            this.propertyValueValidator = propertyValueValidator;
        }

        /// <inheritdoc />
        public override void DoValidate(object objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            if (!(objectToValidate is T))
            {
                LogValidationResult(validationResults, GetMessage(objectToValidate, propertyName), currentTarget, propertyName);
                return;
            }

            var property = typeof(T).GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
            var field = property == null ? typeof(T).GetField(propertyName, BindingFlags.Public | BindingFlags.Instance) : null;
            if (property == null && field == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "{0} has no public property {1}.", typeof(T).FullName, propertyName));
            }

            var value = property != null ? property.GetValue(objectToValidate, null) : field.GetValue(objectToValidate);
            propertyValueValidator.DoValidate(value, objectToValidate, propertyName, validationResults);
        }

        /// <inheritdoc />
        protected override string DefaultMessageTemplate
        {
            get { return "The value {0} is not a " + typeof(T).FullName + "."; }
        }
    }

    /// <summary>
    /// Runs several validators on the same value; it passes only when all pass.
    /// </summary>
    public class AndCompositeValidator : Validator
    {
        private readonly Validator[] validators;

        /// <summary>
        /// Initializes a new instance of the <see cref="AndCompositeValidator"/> class.
        /// </summary>
        public AndCompositeValidator(params Validator[] validators)
            : base(null, null)
        {
            this.validators = validators ?? new Validator[0];
        }

        /// <inheritdoc />
        public override void DoValidate(object objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            foreach (var validator in validators)
            {
                validator.DoValidate(objectToValidate, currentTarget, key, validationResults);
            }
        }

        /// <inheritdoc />
        protected override string DefaultMessageTemplate
        {
            get { return string.Empty; }
        }
    }

    /// <summary>
    /// Validates an object as a whole; 007 names it only as the source of a conversion failure,
    /// so the one rule it checks is that there is an object.
    /// </summary>
    public class ObjectValidator : Validator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectValidator"/> class.
        /// </summary>
        public ObjectValidator()
            : base(null, null)
        {
        }

        /// <inheritdoc />
        public override void DoValidate(object objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            if (objectToValidate == null)
            {
                LogValidationResult(validationResults, GetMessage(objectToValidate, key), currentTarget, key);
            }
        }

        /// <inheritdoc />
        protected override string DefaultMessageTemplate
        {
            get { return "The object to validate is null."; }
        }
    }
}

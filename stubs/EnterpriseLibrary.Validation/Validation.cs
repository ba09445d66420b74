// Stand-in for the Validation Application Block, which isn't served here: the validation results
// and the validator base classes, with only the members 007 calls, written from its callers.
namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// One validation failure.
    /// </summary>
    [Serializable]
    public class ValidationResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationResult"/> class.
        /// </summary>
        public ValidationResult(string message, object target, string key, string tag, Validator validator)
        {
            Message = message;
            Key = key;
        }

        /// <summary>Gets the message that describes the failure.</summary>
        public string Message { get; private set; }

        /// <summary>Gets the key (property name or path) of the failed value.</summary>
        public string Key { get; private set; }
    }

    /// <summary>
    /// The failures of one or more validations; valid while it holds none.
    /// </summary>
    [Serializable]
    public class ValidationResults : IEnumerable<ValidationResult>
    {
        private readonly List<ValidationResult> results = new List<ValidationResult>();

        /// <summary>Gets a value indicating whether no failure was added.</summary>
        public bool IsValid
        {
            get { return results.Count == 0; }
        }

        /// <summary>Adds a failure.</summary>
        public void AddResult(ValidationResult validationResult)
        {
            results.Add(validationResult);
        }

        /// <summary>Adds all the given failures.</summary>
        public void AddAllResults(IEnumerable<ValidationResult> sourceValidationResults)
        {
            results.AddRange(sourceValidationResults);
        }

        /// <inheritdoc />
        public IEnumerator<ValidationResult> GetEnumerator()
        {
            return results.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Base of every validator: checks an object and adds its failures to a results list.
    /// </summary>
    public abstract class Validator
    {
        private readonly string messageTemplate;

        /// <summary>
        /// Initializes a new instance of the <see cref="Validator"/> class.
        /// </summary>
        /// <param name="messageTemplate">The failure message template; null uses <see cref="DefaultMessageTemplate"/>.</param>
        /// <param name="tag">The tag given to the failures.</param>
        protected Validator(string messageTemplate, string tag)
        {
            this.messageTemplate = messageTemplate;
            Tag = tag;
        }

        /// <summary>Gets the failure message template.</summary>
        public string MessageTemplate
        {
            get { return messageTemplate ?? DefaultMessageTemplate; }
        }

        /// <summary>Gets the tag given to the failures.</summary>
        public string Tag { get; private set; }

        /// <summary>Gets the template used when none is given.</summary>
        protected abstract string DefaultMessageTemplate { get; }

        /// <summary>Validates an object and returns its failures.</summary>
        public ValidationResults Validate(object target)
        {
            var validationResults = new ValidationResults();
            Validate(target, validationResults);
            return validationResults;
        }

        /// <summary>Validates an object, adding its failures to the given results.</summary>
        public void Validate(object target, ValidationResults validationResults)
        {
            if (validationResults == null)
            {
                throw new ArgumentNullException("validationResults");
            }

            DoValidate(target, target, null, validationResults);
        }

        /// <summary>
        /// Validates a value, adding its failures to the given results.
        /// </summary>
        /// <param name="objectToValidate">The value to check.</param>
        /// <param name="currentTarget">The object the value belongs to.</param>
        /// <param name="key">The key of the value (property name or path).</param>
        /// <param name="validationResults">The results the failures are added to.</param>
        public abstract void DoValidate(object objectToValidate, object currentTarget, string key, ValidationResults validationResults);

        /// <summary>Formats the failure message: {0} is the value, {1} the key, {2} the tag.</summary>
        protected virtual string GetMessage(object objectToValidate, string key)
        {
            return string.Format(CultureInfo.CurrentCulture, MessageTemplate, objectToValidate, key, Tag);
        }

        /// <summary>Adds a failure of this validator to the results.</summary>
        protected void LogValidationResult(ValidationResults validationResults, string message, object target, string key)
        {
            validationResults.AddResult(new ValidationResult(message, target, key, Tag, this));
        }
    }

    /// <summary>
    /// A validator of values of type <typeparamref name="T"/>; a value of another type fails.
    /// </summary>
    public abstract class Validator<T> : Validator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Validator{T}"/> class.
        /// </summary>
        protected Validator(string messageTemplate, string tag)
            : base(messageTemplate, tag)
        {
        }

        /// <inheritdoc />
        public override void DoValidate(object objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            if (objectToValidate != null && !(objectToValidate is T))
            {
                LogValidationResult(
                    validationResults,
                    string.Format(CultureInfo.CurrentCulture, "The value {0} is not of type {1}.", objectToValidate, typeof(T).FullName),
                    currentTarget,
                    key);
                return;
            }

            DoValidate((T)objectToValidate, currentTarget, key, validationResults);
        }

        /// <summary>Validates a value of type <typeparamref name="T"/>.</summary>
        protected abstract void DoValidate(T objectToValidate, object currentTarget, string key, ValidationResults validationResults);
    }
}

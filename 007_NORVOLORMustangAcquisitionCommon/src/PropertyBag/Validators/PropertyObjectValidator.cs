/*
 * Ties a property path and tag to an IPropertyObjectValidator so that an Enterprise Library run
 * over a PropertyObjectCollection checks that one property. Its static GetValue is the lookup the
 * range validators use for bounds, offsets and checked values. That lookup prefers a value pending
 * in the collection over the value stored in the bag.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Validators
{
    using System;
    using System.Linq;
    using System.Diagnostics.CodeAnalysis;
    using WriteCollection;

    using Microsoft.Practices.EnterpriseLibrary.Validation;

    public class PropertyObjectValidator : Validator<PropertyObjectCollection>
    {
        public PropertyObjectValidator(PropertyPath propertyPath, string tag, IPropertyObjectValidator propertyValueValidator) :
            base(null, tag)
        {
            PropertyPath = propertyPath;
            Validator = propertyValueValidator;
        }

        public PropertyPath PropertyPath { get; private set; }

        internal IPropertyObjectValidator Validator { get; private set; }

        protected override void DoValidate(PropertyObjectCollection objectToValidate, object currentTarget, string key, ValidationResults validationResults)
        {
            // currentTarget is cast with as, so a target that is not a PropertyBag arrives as
            // null, and the range validators then throw ArgumentNullException for bag.
            Validator.DoValidate(PropertyPath, currentTarget as PropertyBag, objectToValidate, validationResults);
        }

        protected override string DefaultMessageTemplate { get { return string.Empty; } }

        /// <summary>Gets a value for the property object a path.</summary>
        [SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes", Justification = "Is fine here")]
        public static T GetValue<T>(PropertyPath propertyPath, IPropertyBag bag, PropertyObjectCollection collection)
        {
            if (bag == null)
                throw new ArgumentNullException("bag");
            T value;
            PropertyObjectIdValuePair? match = null;

            if (collection != null)
                match = collection.Collection.FirstOrDefault(p => p.Id.Equals(propertyPath));

            // With no match, FirstOrDefault yields a default pair, so HasValue stays true and only
            // the null Id marks the miss; the bag then supplies the value.
            if (match.HasValue && match.Value.Id != null)
                value = (T)match.Value.Value;
            else
                value = bag.GetValue<T>(propertyPath);

            return value;
        }
    }
}

/*
 * A plain validation result that passes its PropertyPath key to the base as a string; ToString
 * prints the type name, message and key with the invariant culture.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Validators.Results
{
    using System.Globalization;

    using Microsoft.Practices.EnterpriseLibrary.Validation;

    public class PropertyObjectNotFoundValidationResult : ValidationResult
    {
        public PropertyObjectNotFoundValidationResult(string message, object target, PropertyPath key, string tag, Validator validator)
            : base(message, target, (string)key, tag, validator) { }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "PropertyObjectNotFoundValidationResult, {0}, key: {1}", Message, Key);
        }
    }
}

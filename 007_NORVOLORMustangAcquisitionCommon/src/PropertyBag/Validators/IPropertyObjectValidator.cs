/*
 * Validators that check one property path within a pending write collection; each receives the
 * bag, the whole collection and a ValidationResults.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Validators
{
    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;

    public interface IPropertyObjectValidator
    {
        void DoValidate(PropertyPath propertyPath, IPropertyBag bag, PropertyObjectCollection collection, ValidationResults validationResults);
    }
}

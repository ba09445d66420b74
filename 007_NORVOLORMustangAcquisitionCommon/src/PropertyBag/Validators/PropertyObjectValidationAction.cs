/*
 * Has the same parameters as IPropertyObjectValidator.DoValidate, so a plain method can act as a
 * validator without a class.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Validators
{
    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;

    public delegate void PropertyObjectValidationAction(PropertyPath propertyPath, IPropertyBag bag, PropertyObjectCollection collection, ValidationResults validationResults);
}

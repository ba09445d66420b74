/*
 * Builds Enterprise Library validators, either for one named property or for the whole capability,
 * each with an optional custom error message.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using System.Diagnostics.CodeAnalysis;

    public interface ICapabilityValidator
    {
        /// <summary>
        /// T appears only as a type argument, so callers must name it, as in
        /// GetPropertyValidator&lt;double&gt;(name); the suppression covers that.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Used in the implementation")]
        Validator GetPropertyValidator<T>(string propertyName);

        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Used in the implementation")]
        Validator GetPropertyValidator<T>(string propertyName, string errorMessage);

        Validator GetValidator();

        Validator GetValidator(string errorMessage);
    }
}

/*
 * Describes a string capability by its maximum length and write access, and builds Enterprise
 * Library validators for it. Write access is kept in a wrapped enum field, which is serialized in
 * place of the WriteAccess property. Validators are built anew on each call from MaxLength.
 */
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

using Newtonsoft.Json;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Types.Enums;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
    [System.Runtime.Serialization.DataContractAttribute(
         Name = "CapabilityString",
         Namespace = "http://vendor.example/saturn/common/capabilities")]
    public class CapabilityString : ICapability, ICapabilityValidator
    {
        /// <summary>
        /// Backing store for WriteAccess. This field, not the property, is what both DataContract
        /// and Json.NET serialize.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        [JsonProperty]
        private NORVOLOREnum<WriteAccess> norvolorWriteAccess;

        public CapabilityString(int maxLength) : this(maxLength, WriteAccess.None)
        {
        }

        /// <summary>
        /// Json.NET uses this constructor when it deserializes an instance.
        /// </summary>
        [JsonConstructor]
        public CapabilityString(int maxLength, WriteAccess writeAccess)
        {
            MaxLength = maxLength;
            WriteAccess = writeAccess;
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        [JsonProperty]
        public int MaxLength { get; private set; }

        /// <summary>
        ///     Gets the write access
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        [JsonIgnore]
        public WriteAccess WriteAccess { get => norvolorWriteAccess.Value; private set => norvolorWriteAccess.Value = value; }

        public Validator GetValidator()
        {
            // Delegates to the overload with an empty message, so both overloads yield a
            // StringLengthValidator bounded by MaxLength.
            return GetValidator(string.Empty);
        }

        public Validator GetValidator(string errorMessage)
        {
            // Validation has no support for serialization so we create on the fly
            return new StringLengthValidator(MaxLength);
        }

        /// <summary>
        /// Returns the plain GetValidator result without wrapping it for the named property.
        /// </summary>
        public Validator GetPropertyValidator<T>(string propertyName)
        {
            return GetValidator();
        }

        public Validator GetPropertyValidator<T>(string propertyName, string errorMessage)
        {
            return GetValidator(errorMessage);
        }
    }
}

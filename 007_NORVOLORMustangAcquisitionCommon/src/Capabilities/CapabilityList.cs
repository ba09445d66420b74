/*
 * Holds an ordered list of allowed values of type T for a capability, together with a write-access
 * setting, and turns that list into Enterprise Library validators. The values live in a private
 * List<T> that both the DataContract serializer and Json.NET read and write, while WriteAccess is
 * persisted through a separate wrapped field. Callers fill the list through the constructors,
 * CreateFromEnum, Add or AddRange, and then ask for a DomainValidator. That validator accepts a
 * value only if it is one of the listed values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

using Newtonsoft.Json;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Types.Enums;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
    /// <summary>
    /// Describes an ordered list of values.
    /// </summary>
    /// <typeparam name="T">
    /// The type of values.
    /// </typeparam>
    [DataContract(Name = "CapabilityList", Namespace = "http://vendor.example/saturn/common/capabilities")]
    public class CapabilityList<T> : ICapability, ICapabilityValidator
    {
        /// <summary>
        /// Serialized store behind WriteAccess, because the WriteAccess property itself is excluded
        /// from both serializers.
        /// </summary>
        [DataMember]
        [JsonProperty]
        private NORVOLOREnum<WriteAccess> norvolorWriteAccess;

        public CapabilityList(WriteAccess writeAccess, params T[] allowedValues)
        {
            WriteAccess = writeAccess;
            // The params array is copied into a new list, so later changes to the caller's array
            // do not affect this capability.
            List = new List<T>(allowedValues);
        }

        public CapabilityList(WriteAccess writeAccess)
        {
            WriteAccess = writeAccess;
            List = new List<T>();
        }

        public CapabilityList(params T[] allowedValues)
            : this(WriteAccess.None, allowedValues)
        {
        }

        /// <summary>
        /// Json.NET builds the object through this constructor and then fills List; the Replace
        /// setting on List makes the deserialized values take the place of the empty list rather
        /// than being appended to it.
        /// </summary>
        [JsonConstructor]
        public CapabilityList()
            : this(WriteAccess.None)
        {
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Design",
            "CA1000:DoNotDeclareStaticMembersOnGenericTypes",
            Justification = "Is ok")]
        public static CapabilityList<T> CreateFromEnum()
        {
            // Only enum types are accepted; any other T throws before reflection is attempted.
            var type = typeof(T);
            if (!type.IsEnum)
            {
                throw new ArgumentException("T needs to be the type of enum");
            }

            // Each value is looked up by name and dropped if its field has
            // CapabilityIgnoreEnumAttribute; for an enum {A, B, C} with B marked, the result is
            // [A, C], with WriteAccess.None.
            var enumvalues = (T[])Enum.GetValues(type);
            return new CapabilityList<T>(
                enumvalues.Where(
                    e => type.GetField(Enum.GetName(type, e)).GetCustomAttributes(false).OfType<CapabilityIgnoreEnumAttribute>().Count() == 0).ToArray());
        }

        [IgnoreDataMember]
        [JsonIgnore]
        public WriteAccess WriteAccess { get => norvolorWriteAccess.Value; private set => norvolorWriteAccess.Value = value; }

        [DataMember]
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        private List<T> List { get; set; }

        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Usage",
            "CA2225:OperatorOverloadsHaveNamedAlternates",
            Justification = "Unknown")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Design",
            "CA1002:DoNotExposeGenericLists",
            Justification = "Unknown")]
        public static implicit operator List<T>(CapabilityList<T> list)
        {
            // Returns the internal list itself, so changes made through the result change this
            // capability; a null CapabilityList gives null.
            return list == null ? null : list.List;
        }

        [IgnoreDataMember]
        [JsonIgnore]
        public T this[int i]
        {
            get
            {
                // Indexes straight into the list, so an index outside 0..Count-1 throws
                // ArgumentOutOfRangeException.
                return List[i];
            }

            set
            {
                List[i] = value;
            }
        }

        [IgnoreDataMember]
        [JsonIgnore]
        public System.Collections.IEnumerable Values => List;

        [IgnoreDataMember]
        [JsonIgnore]
        public int Count => List.Count;

        public void Add(T item)
        {
            List.Add(item);
        }

        public void AddRange(IEnumerable<T> collection)
        {
            List.AddRange(collection);
        }

        /// <summary>
        /// Returns the contents of this list as an enumerable.
        /// </summary>
        /// <returns>
        /// This list as an enumerable.
        /// </returns>
        public IEnumerable<T> AsEnumerable()
        {
            return List.AsEnumerable();
        }

        public bool Contains(T item)
        {
            return List.Contains(item);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Naming",
            "CA1715:IdentifiersShouldHaveCorrectPrefix",
            MessageId = "T",
            Justification = "...which it has")]
        public Validator GetPropertyValidator<U>(string propertyName)
        {
            // Wraps the domain validator so that it checks the named property of a U instance
            // instead of a bare T value.
            return new PropertyValueValidator<U>(propertyName, GetValidator());
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Naming",
            "CA1715:IdentifiersShouldHaveCorrectPrefix",
            MessageId = "T",
            Justification = "...which it has")]
        public Validator GetPropertyValidator<U>(string propertyName, string errorMessage)
        {
            return new PropertyValueValidator<U>(propertyName, GetValidator(errorMessage));
        }

        public Validator GetValidator()
        {
            return GetValidator("The value is not a valid value for the property.");
        }

        /// <summary>
        /// Method for validating that the value is in the list of allowed values.
        /// </summary>
        /// <param name="errorMessage">
        /// The error message.
        /// </param>
        /// <returns>
        /// Returns a validator containing the allowed values.
        /// </returns>
        public Validator GetValidator(string errorMessage)
        {
            // The false argument means the validator is not negated, so a value is valid only when
            // it is contained in the current list.
            return new DomainValidator<T>(AsEnumerable(), errorMessage, false);
        }
    }
}

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    /// <summary>
    /// Provides data for the IPropertyBag::PropertyChanged event: a value or information change of
    /// one property, or an applied write collection.
    /// </summary>
    [Serializable]
    [DataContract(Name = "PropertyObjectChangedEventArgs", Namespace = "http://schemas.example/saturn/common/propertybag")]
    public class PropertyObjectChangedEventArgs : PropertyBagEventArgsBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyObjectChangedEventArgs"/> class for deserialization.
        /// </summary>
        private PropertyObjectChangedEventArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyObjectChangedEventArgs"/> class as a copy.
        /// </summary>
        public PropertyObjectChangedEventArgs(PropertyObjectChangedEventArgs other)
            : base(other)
        {
            ChangeType = other.ChangeType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyObjectChangedEventArgs"/> class.
        /// </summary>
        public PropertyObjectChangedEventArgs(PropertyPath propertyPath, PropertyObjectChangeType changeType, object state)
            : base(propertyPath, state)
        {
            ChangeType = changeType;
        }

        /// <summary>Gets the kind of change.</summary>
        [DataMember(Name = "ChangeType", IsRequired = true)]
        [JsonConverter(typeof(StringEnumConverter))]
        public PropertyObjectChangeType ChangeType { get; private set; }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "[ChangeType: {0}, Path: {1}; Age: {2}, State: {3}]", ChangeType, FullPath, Age, State);
        }
    }
}

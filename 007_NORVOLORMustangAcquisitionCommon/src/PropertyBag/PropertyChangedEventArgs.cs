namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    /// <summary>
    /// Provides data for the IPropertyBag::PropertysChanged event.
    /// </summary>
    [DataContract(Name = "PropertyChangedEventArgs", Namespace = "http://schemas.example/saturn/common/propertybag")]
    [Serializable]
    public class PropertyChangedEventArgs : PropertyBagEventArgsBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyChangedEventArgs" /> class.
        /// </summary>
        public PropertyChangedEventArgs()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyChangedEventArgs" /> class.
        /// </summary>
        /// <param name="other">The existing event args object which should be used to initialize the new object (cannot be null)</param>
        /// <exception cref="System.ArgumentNullException">Thrown when other is null</exception>
        public PropertyChangedEventArgs(PropertyChangedEventArgs other)
            : base(other)
        {
            // The base constructor receives other before this check runs, so a null other is first
            // seen by the base.
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            // ChangeType is copied separately because the base copy covers only its own members.
            this.ChangeType = other.ChangeType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyChangedEventArgs" /> class.
        /// </summary>
        /// <param name="propertyPath">The complete property path (including root bag path, nested paths and name) (cannot be null).</param>
        /// <param name="changeType">The change type associated with this event.</param>
        /// <param name="state">An optional object that contains additional information associated with the change.</param>
        public PropertyChangedEventArgs(PropertyPath propertyPath, PropertyCollectionChangeType changeType, object state)
            : base(propertyPath, state)
        {
            // The change type is kept apart from path and state, which the base stores.
            this.ChangeType = changeType;
        }

        /// <summary>
        /// Gets the change type associated with the property changed event.
        /// </summary>
        [DataMember(Name = "ChangeType", IsRequired = true)]
        [JsonConverter(typeof(StringEnumConverter))]
        public PropertyCollectionChangeType ChangeType { get; private set; }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // InvariantCulture keeps the output the same on every machine. FullPath, Age and State
            // come from the base class.
            return string.Format(CultureInfo.InvariantCulture, "[ChangeType: {0}, Path: {1}; Age: {2}, State: {3}]", this.ChangeType, this.FullPath, this.Age, this.State);
        }
    }
}

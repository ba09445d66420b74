namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// Provides data for the IPropertyBag::CollectionChanged event: the properties added or removed together.
    /// </summary>
    [Serializable]
    [DataContract(Name = "PropertyCollectionChangedEventArgs", Namespace = "http://schemas.example/saturn/common/propertybag")]
    public class PropertyCollectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyCollectionChangedEventArgs"/> class.
        /// </summary>
        public PropertyCollectionChangedEventArgs(IEnumerable<PropertyChangedEventArgs> propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs == null)
            {
                throw new ArgumentNullException("propertyChangedEventArgs");
            }

            PropertyChangedEventArgs = propertyChangedEventArgs.ToArray();
        }

        /// <summary>Gets the single property changes.</summary>
        [DataMember]
        public PropertyChangedEventArgs[] PropertyChangedEventArgs { get; private set; }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection
{
    /// <summary>
    /// An immutable value type containing a string property and the associated value.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "No it shouldn't - who gave you that stupid idea?")]
    [DataContract(Namespace = "http://vendor.example/saturn/common/propertybag", Name="PropertyObjectIdValuePair")]
    [KnownType("GetKnownTypes")]
    public struct PropertyObjectIdValuePair
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Is fine")]
        [DataMember(Name = "id")]
        public PropertyPath Id;

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Is fine")]
        [DataMember(Name = "value")]
        public object Value;

        /// <summary>
        /// Chaining to the default constructor lets the struct fields be assigned inside the
        /// constructor body.
        /// </summary>
        public PropertyObjectIdValuePair(PropertyPath id, object value)  
            : this()  
        {  
            this.Id = id;  
            this.Value = value;  
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // A default pair prints with both parts empty because Id and Value are null.
            return string.Format(CultureInfo.InvariantCulture, "{0}: {1}", this.Id, this.Value);
        }

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "It is not appropriate!")]
        public static IEnumerable<System.Type> GetKnownTypes()
        {
            // Values are stored as object, so the serializer needs this list to know which
            // concrete types may appear in the value member.
            return PropertyObjectIdValuePairKnownTypes.GetKnownTypes();
        }
    }
}

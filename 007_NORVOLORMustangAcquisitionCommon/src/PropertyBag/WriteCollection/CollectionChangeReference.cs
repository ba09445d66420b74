using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection
{
    /// <summary>
    /// Holds a unique reference for a write collection which can be used by the write collection lock property object.
    /// </summary>
    [DataContract(Namespace = "http://vendor.example/saturn/common/propertybag", Name="CollectionChangeReference")]
    [KnownType("GetKnownTypes")]
    public class CollectionChangeReference
    {
        /// <summary>
        /// Gets or sets the reference.
        /// </summary>
        /// <value>
        /// The reference.
        /// </value>
        [DataMember(Name = "ref")]
        public Guid Reference { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        [DataMember(Name = "desc")]
        public string Description { get; set; }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Used for logging; a null description formats as an empty string.
            return string.Format("ref: {0}; desc: {1}", this.Reference, this.Description);
        }

        /// <summary>
        /// Gets the known types for data contract serialization.
        /// </summary>
        /// <returns>The known types.</returns>
        private static IEnumerable<Type> GetKnownTypes()
        {
            return new Type[0];
        }
    }
}

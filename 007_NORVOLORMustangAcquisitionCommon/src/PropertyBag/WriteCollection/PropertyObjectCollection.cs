using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection
{
    /// <summary>
    /// Encapsulates a collection of properities and values used for the PropertyBag write collection.
    /// </summary>
    [DataContract(Namespace = "http://vendor.example/saturn/common/propertybag", Name="PropertyObjectCollection")]
    public class PropertyObjectCollection: IEnumerable<PropertyObjectIdValuePair>
    {
        /// <summary>
        /// The list itself is the serialized member, so its order, including the change reference
        /// entry, is what the remote side receives.
        /// </summary>
        [DataMember]
        private List<PropertyObjectIdValuePair> collection = new List<PropertyObjectIdValuePair>();

        /// <summary>
        /// The write collection change reference property.
        /// </summary>
        public static readonly string Value_id = "__change__";

        /// <summary>
        /// Gets the collection.
        /// </summary>
        /// <value>
        /// The collection.
        /// </value>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Considered and ignored")]
        public ReadOnlyCollection<PropertyObjectIdValuePair> Collection
        {
            get
            {
                // Wraps the live list rather than copying it, so later adds show through an
                // existing wrapper.
                return new ReadOnlyCollection<PropertyObjectIdValuePair>(this.collection);
            }
        }

        /// <summary>
        /// Adds the specified property and value.
        /// </summary>
        /// <typeparam name="TId">The type of the id.</typeparam>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="id">The property.</param>
        /// <param name="value">The value.</param>
        public void Add<TId, T>(TId id, T value)
        {
            Add(new PropertyObjectIdValuePair { Id = PropertyPath.Create(id), Value = value });
        }

        /// <summary>
        /// Adds the specified property and value.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="id">The property.</param>
        /// <param name="value">The value.</param>
        public void Add<T>(PropertyPath id, T value)
        {
            Add(new PropertyObjectIdValuePair { Id = id, Value = value });
        }

        /// <summary>
        /// Adds the specified item to the collection.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Add(PropertyObjectIdValuePair item)
        {
            this.collection.Add(item);
        }

        /// <summary>
        /// Copies every entry of the other collection with its id placed under the given child
        /// path; values are shared, not cloned.
        /// </summary>
        public void AddChildProperties(PropertyPath childPath, PropertyObjectCollection writeCollection)
        {
            if (writeCollection == null)
            {
                throw new ArgumentNullException("writeCollection");
            }

            foreach (var i in writeCollection.Collection)
            {
                // A change reference entry in the other collection is copied too, under the child
                // path, and so is not found by GetChangeReference here.
                Add(PropertyPath.Create(
                        childPath,
                        i.Id),
                    i.Value);
            }
        }

        public void AddRange(IEnumerable<PropertyObjectIdValuePair> propertyPairs)
        {
            // Entries are appended as given; duplicates are not merged, so an id may appear more
            // than once.
            this.collection.AddRange(propertyPairs);
        }

        /// <summary>
        /// Gets the change reference.
        /// </summary>
        /// <returns></returns>
        public CollectionChangeReference GetChangeReference()
        {
            // FirstOrDefault on a struct returns a default pair with a null id when nothing
            // matches, which the null check below relies on.
            var item = this.collection.FirstOrDefault(w => w.Id == (PropertyPath)Value_id);

            // Returns null also when the entry exists but its value is not a change reference.
            return item.Id == null ? null : item.Value as CollectionChangeReference;
        }

        /// <summary>
        /// Sets the change reference.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="description">The description.</param>
        public CollectionChangeReference SetChangeReference(Guid id, string description)
        {
            // Only the first matching entry is removed, so at most one change reference remains
            // after this if there was at most one before.
            var idx = this.collection.FindIndex(w => w.Id == (PropertyPath)Value_id);
            if (idx >= 0)
            {
                this.collection.RemoveAt(idx);
            }

            var result = new CollectionChangeReference 
            { 
                Reference = id, 
                Description = description 
            };

            // The reference is appended at the end, after any property entries already present.
            this.collection.Add(new PropertyObjectIdValuePair((PropertyPath)Value_id, result));

            return result;
        }

        /// <summary>
        /// Sets the change reference.
        /// </summary>
        /// <param name="changeReference">The change reference object.</param>
        public CollectionChangeReference SetChangeReference(CollectionChangeReference changeReference)
        {
            // Stores a fresh copy built from the given object's fields but returns the caller's
            // object, so later edits to it do not reach the stored entry. A null argument throws
            // here.
            this.SetChangeReference(changeReference.Reference, changeReference.Description);
            return changeReference;
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Collections.Generic.IEnumerator`1" /> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<PropertyObjectIdValuePair> GetEnumerator()
        {
            return this.Collection.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.Collection.GetEnumerator();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            var sb = new StringBuilder("Properties...");

            // Count() enumerates the whole collection through the wrapper to test for emptiness.
            if (this.Count() == 0)
            {
                sb.AppendLine("(None)");
            }
            else
            {
                foreach (var pair in this)
                {
                    sb.AppendFormat("{0} = {1}", pair.Id, pair.Value);
                    sb.AppendLine();
                }
            }

            return sb.ToString();
        }
    }
}

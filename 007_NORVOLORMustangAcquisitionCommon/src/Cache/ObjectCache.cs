using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Cache
{
    /// <summary>
    /// A simple cache of named values.
    /// </summary>
    public class ObjectCache
    {
        /// <summary>
        /// Field holding the cache
        /// </summary>
        private IDictionary<string, object> cache;

        /// <summary>
        /// Initializes a new instance of the ObjectCache class.
        /// </summary>
        public ObjectCache()
        {
            // A plain Dictionary with no locking, so concurrent use needs external
            // synchronisation. Keys are case-sensitive.
            this.cache = new Dictionary<string, object>();
        }

        /// <summary>
        /// Clears the cache of all values. 
        /// </summary>
        public void Clear()
        {
            this.cache.Clear();
        }

        /// <summary>
        /// Checks whether a parameter is present in the cache.
        /// </summary>
        /// <param name="elementName">Element name.</param>
        /// <returns>Returns true if the parameter exists in the cache, false otherwise.</returns>
        public bool ContainsValue(string elementName)
        {
            // A null elementName throws ArgumentNullException from the dictionary.
            return this.cache.ContainsKey(elementName);
        }

        /// <summary>
        /// Deletes a value from the cache.
        /// </summary>
        /// <param name="elementName">Element name.</param>
        public void DeleteValue(string elementName)
        {
            this.cache.Remove(elementName);
        }

        /// <summary>
        /// Gets a value from the cache.
        /// </summary>
        /// <param name="elementName">Element name.</param>
        /// <returns>Value in the cache.</returns>
        public object GetValue(string elementName)
        {
            // A missing key gives null, the same as it would for a stored null; SetValue never
            // stores null, so null means absent.
            object value;

            if ( false == this.cache.TryGetValue(elementName, out value))
            {
                return null;
            }

            return value;
        }

        /// <summary>
        /// Sets a value in the cache.
        /// </summary>
        /// <param name="elementName">Element name.</param>
        /// <param name="value">Element value.</param>
        /// <returns>True if the existing value changed, false otherwise.</returns>
        public bool SetValue(string elementName, object value)
        {
            // Null values are rejected so that a null result from GetValue always means absent.
            if (null == value)
            {
                throw new ArgumentNullException("value", "value must be provided");
            }

            var changed = false;

            object currentValue;

            if ( false == this.cache.TryGetValue(elementName, out currentValue))
            {
                changed = true;
            }
            else if (false == value.Equals(currentValue))
            {
                changed = true;
            }

            if (changed)
            {
                // The stored value is written only when it changed, so the return value can drive
                // change notifications.
                this.cache[elementName] = value;
            }

            return changed;
        }
    }
}

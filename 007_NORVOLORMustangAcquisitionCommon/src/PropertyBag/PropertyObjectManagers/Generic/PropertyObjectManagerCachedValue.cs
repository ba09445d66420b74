using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.PropertyObjectManagers.Generic
{
    /// <summary>
    /// Provides management of a single catched value. 
    /// </summary>
    /// <typeparam name="TValue">The type of the managed, cached value.</typeparam>
    public class PropertyObjectManagerCachedValue<TValue> : PropertyObjectManager<TValue>, IPropertyObjectManagerCached
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private PropertyObject cachedValue;

        /// <summary>
        /// Initializes an instance of a typed <see cref="PropertyObject"/>.
        /// </summary>
        /// <param name="objectID">The unique id of this object.</param>
        /// <param name="access">The access type.</param>
        /// <param name="getAccessor">A delegate that can return the current value of the property.</param>
        /// <param name="setAccessor">A delegate that can change the current value of the property.</param>
        /// <param name="capability">The capability corresponding to this property.</param>
        public PropertyObjectManagerCachedValue
        (
            PropertyPath objectID,
            PropertyObjectAccessType access,
            Func<TValue> getAccessor = null,
            Action<TValue> setAccessor = null,
            NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities.ICapability capability = null
        )
            :
            base(objectID, access, PropertyObjectStorageType.Cached, getAccessor, setAccessor, null, capability)
        {
            timeout = TimeSpan.MaxValue;
        }


        /// <summary>
        /// Initializes an instance of a typed <see cref="PropertyObject"/>.
        /// </summary>
        /// <param name="objectID">The unique id of this object.</param>
        /// <param name="access">The access type.</param>
        /// <param name="timeout">The age after which the cached value is refreshed.</param>
        /// <param name="getAccessor">A delegate that can return the current value of the property.</param>
        /// <param name="setAccessor">A delegate that can change the current value of the property.</param>
        /// <param name="capability">The capability corresponding to this property.</param>
        public PropertyObjectManagerCachedValue
        (
            PropertyPath objectID,
            PropertyObjectAccessType access,
            TimeSpan timeout,
            Func<TValue> getAccessor = null,
            Action<TValue> setAccessor = null,
            NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities.ICapability capability = null
        )
            :
            base(objectID, access, PropertyObjectStorageType.Cached, getAccessor, setAccessor, null, capability)
        {
            this.timeout = timeout;
        }

        /// <summary>
        /// Gets the value of this property as a primitive type. This can thow an InvalidOperationException
        /// if the accessor or the stored value cast into the correct type.  Any other exceptions will be passed
        /// along from the accessor.
        /// </summary>
        /// <returns>Current value of the property.</returns>
        public override TValue GetValue()
        {
            // A cached null value counts as missing, so a getter that returns null is called again
            // on every read.
            object ret = cachedValue == null ? null : cachedValue.Value;

            var needsRefresh = ret == null;

            if (!needsRefresh && cachedValue != null)
                needsRefresh = cachedValue.Age > timeout;

            if (needsRefresh)
            {
                ret = GetAccessor();
                cachedValue = new PropertyObject(PropertyObjectInfo, ret, NextRef(), DateTime.Now);
                // Every refresh raises a value-changed notice, even when the fetched value equals
                // the old one.
                OnPropertyValueChanged(ret);
            }

            return (TValue)ret;
        }

        #region IPropertyObjectManagerCached Members

        public void ClearCache()
        {
            // The next GetValue call fetches again from the getter.
            cachedValue = null;
        }

        #endregion


        private TimeSpan timeout = TimeSpan.MaxValue;


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }


    }
}

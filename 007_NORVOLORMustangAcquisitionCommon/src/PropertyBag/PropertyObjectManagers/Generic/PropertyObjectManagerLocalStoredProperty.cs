namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.PropertyObjectManagers.Generic
{
    using System;
    using System.Reflection;
    using System.Globalization;
    using System.Diagnostics.CodeAnalysis;

    using log4net;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;

    using T = System.Object;

    /// <summary>
    /// Holds its value only in memory; the access delegates given to the base do nothing, and reads
    /// come from the cached object or the default.
    /// </summary>
    public class PropertyObjectManagerLocalStoredProperty<TValue> : PropertyObjectManager<TValue>, IPropertyObjectManager, IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private PropertyObject cachedValue;
        private TValue defaultValue;

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "ok for now")]
        public PropertyObjectManagerLocalStoredProperty(PropertyPath objectID, TValue defaultValue) : this (objectID, PropertyObjectAccessType.ReadWrite, defaultValue)
        {
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "reviewed")]
        public PropertyObjectManagerLocalStoredProperty(PropertyPath objectID, PropertyObjectAccessType accessType, TValue defaultValue)
            : base(objectID, accessType, PropertyObjectStorageType.Cached, () => 
                {
                    // Initial get value will call this - logic elsewhere will set value to reflect new value
                    return default(TValue);
                }, 
                x => 
                   { 
                        // Do nothing
                   })
        {
            // The default is stored before SetValue so that GetValue can fall back on it.
            this.defaultValue = defaultValue;
            SetValue(defaultValue);
        }
        public override TValue GetValue()
        {
            // return local cached value
            log.DebugFormat(CultureInfo.InvariantCulture, "PropertyObjectManagerLocalStoredProperty: GetValue, about to Get T {0} value {1}", typeof(TValue), cachedValue);
            // A cached object holding null counts as unset, so null can never be kept as a value;
            // it is replaced by the default on the next read.
            T value = (cachedValue == null) ? null : cachedValue.Value;

            if (value == null)
            {
                // initial get value - set default
                cachedValue = new PropertyObject(PropertyObjectInfo, defaultValue, NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.PropertyObjectManagers.PropertyObjectManager.NextRef(), DateTime.Now);
                // Reading an unset value stores the default and raises a change notice carrying
                // it, so the first read after ClearCache notifies listeners.
                OnPropertyValueChanged(defaultValue);
                value = defaultValue;
            }

            return (TValue)value;
        }

        /// <summary>
        /// Keeps the written value as the cached object, then notifies as every manager does.
        /// </summary>
        public override void SetValue(TValue value)
        {
            cachedValue = new PropertyObject(PropertyObjectInfo, value, NextRef(), DateTime.Now);
            base.SetValue(value);
        }
        /// <summary>
        /// The next GetValue restores the default value and raises a change notice.
        /// </summary>
        public void ClearCache()
        {
            cachedValue = null;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}

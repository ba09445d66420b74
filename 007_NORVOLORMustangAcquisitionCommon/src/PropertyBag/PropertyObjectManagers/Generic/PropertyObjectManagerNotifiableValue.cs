/*
 * Exposes a read-only value that a supplied get accessor produces and that stays cached until the
 * owner calls NotifyValueChanged. The first GetValue fills the cache through NotifyValueChanged.
 * Each later NotifyValueChanged re-reads the accessor, stores the result with a new global
 * reference number and timestamp, and raises a change notice with it.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.PropertyObjectManagers.Generic
{
    using System;

    using log4net;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

    using T = System.Object;

    public class PropertyObjectManagerNotifiableValue<TValue> : PropertyObjectManager<TValue>, IPropertyObjectManager, IDisposable
    {
        private PropertyObject cachedValue;

        public PropertyObjectManagerNotifiableValue(PropertyPath objectID, Func<TValue> getAccessor)
            : base(objectID, PropertyObjectAccessType.Read, PropertyObjectStorageType.Notifiable, getAccessor, null)
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public override TValue GetValue()
        {
            // if the cached value is not set, notify an update (will call getAccessor)
            if (cachedValue == null)
                NotifyValueChanged();
            return (TValue)cachedValue.Value;
        }

        public void NotifyValueChanged()
        {
            T value = GetAccessor();
            cachedValue = new PropertyObject(PropertyObjectInfo, value, NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.PropertyObjectManagers.PropertyObjectManager.NextRef(), DateTime.Now);
            OnPropertyValueChanged(value);
        }
    }
}

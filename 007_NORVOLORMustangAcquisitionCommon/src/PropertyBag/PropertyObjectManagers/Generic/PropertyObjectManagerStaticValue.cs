/*
 * Lazily fetches a read-only static value once and caches it, so later reads return the cached
 * PropertyObject's value instead of calling the accessor again.
 */
using System;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.PropertyObjectManagers.Generic
{
    public class PropertyObjectManagerStaticValue<TValue> : PropertyObjectManager<TValue>
    {
        private PropertyObject cachedValue;

        public PropertyObjectManagerStaticValue(PropertyPath objectID, Func<TValue> getAccessor)
            : base(objectID, PropertyObjectAccessType.Read, PropertyObjectStorageType.Static, getAccessor, null, null, null)
        {
        }

        public override TValue GetValue()
        {
            // A cache is missing until the first read, and a cached null counts as missing. If the
            // accessor returns null, the accessor is called again, a new PropertyObject is built
            // and the change event is raised on every read.
            var v = cachedValue == null ? null : cachedValue.Value;

            if (v == null)
            {
                v = GetAccessor();

                this.cachedValue = new PropertyObject(
                    this.PropertyObjectInfo,
                    v,
                    PropertyObjectManager.NextRef(),
                    DateTime.Now);

                this.OnPropertyValueChanged(v);
            }

            return (TValue)v;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}

/*
 * Provides a client-side property manager that forwards reads, writes and executes for a single
 * path to an IPropertyBag. It also holds the last PropertyObject that was pushed to it. Callers
 * store that object with SetPropertyObject and drop it with ClearCache. They can then raise
 * PropertyValueChanged either immediately or later through the public RaisePropertyChangedEvent.
 * Conversion and capability members throw NotSupportedException.
 */
using System;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol
{
    internal class PropertyObjectManagerClient : IPropertyObjectManager
    {
        /// <summary>
        /// This is the bag that every forwarding call uses, addressed by
        /// PropertyObjectInfo.FullPath.
        /// </summary>
        private IPropertyBag clientBag;

        public PropertyObjectManagerClient(IPropertyBag clientBag, PropertyObjectInfo info)
        {
            this.PropertyObjectInfo = info;
            this.clientBag = clientBag;
        }

        /// <summary>
        /// This clears only the local copy and leaves the bag untouched. The public
        /// RaisePropertyChangedEvent reads PropertyObject.Value, so it needs a PropertyObject set
        /// again before it is called.
        /// </summary>
        public void ClearCache()
        {
            this.PropertyObject = null;
        }

        public PropertyObject PropertyObject
        {
            get;
            private set;
        }

        public void RaisePropertyChangedEvent()
        {
            // The delegate is copied to a local first, so an unsubscribe on another thread between
            // the null check and the call cannot leave a null handler to invoke.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyObjectChangedEventArgs(
                    this.PropertyObjectInfo.FullPath,
                    PropertyObjectChangeType.PropertyValueChanged,
                    this.PropertyObject.Value));
            }
        }

        public void SetPropertyObject(PropertyObject value, bool raisePropertyChangeEvent)
        {
            this.PropertyObject = value;

            if (raisePropertyChangeEvent)
            {
                // When raising is requested, value must be non-null, because its Value is read for
                // the event arguments.
                RaisePropertyChangedEvent(value.Value);
            }
        }

        private void RaisePropertyChangedEvent(object value)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyObjectChangedEventArgs(
                    this.PropertyObjectInfo.FullPath,
                    PropertyObjectChangeType.PropertyValueChanged,
                    value));
            }
        }

        public PropertyObjectInfo PropertyObjectInfo
        {
            get;
            set;
        }

        public PropertyObject GetObject()
        {
            // This reads through the bag and does not read or update the cached PropertyObject.
            return this.clientBag.GetObject(this.PropertyObjectInfo.FullPath);
        }

        public void SetObject(object value, ValueEncoding valueEncoding)
        {
            this.clientBag.SetValue(this.PropertyObjectInfo.FullPath, value, valueEncoding);
        }

        public bool ExecuteObject(TimeSpan? timeout)
        {
            return this.clientBag.ExecuteObject(this.PropertyObjectInfo.FullPath, timeout);
        }

        /// <summary>
        /// Not supported
        /// </summary>
        public object ConvertFromObject(object value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported
        /// </summary>
        public object ConvertFromJSON(string value)
        {
            throw new NotSupportedException();
        }

        #region IPropertyObjectManager Members

        /// <summary>
        /// Not supported
        /// </summary>
        public void SetCapability(ICapability capability)
        {
            throw new NotSupportedException();
        }

        #endregion

        public event EventHandler<PropertyObjectChangedEventArgs> PropertyChanged;

        #region IDisposable Members

        public void Dispose()
        {
            // Dispose only drops the bag reference. GetObject, SetObject and ExecuteObject all use
            // clientBag, so they cannot be used after Dispose.
            this.clientBag = null;
        }

        #endregion
    }
}

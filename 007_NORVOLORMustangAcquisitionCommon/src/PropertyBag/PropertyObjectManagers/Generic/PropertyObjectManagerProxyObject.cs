/*
 * Stands in for a property that lives in another bag: it resolves the remote manager by path,
 * forwards reads, writes, execution and conversions to it, and re-raises its change events under
 * the local path. A subscription to the remote bag's CollectionChanged keeps the remote manager
 * reference current as that property is added or removed. Members that need the remote manager
 * first call ThrowIfPropertyNotAvailable, so they throw PropertyNotAvailableException while it is
 * null. Dispose detaches both subscriptions by setting the two backing properties to null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.PropertyObjectManagers.Generic
{
    /// <summary>
    /// This is used to specify proxy objects.
    /// </summary>
    public class PropertyObjectManagerProxyObject : IPropertyObjectManager, IPropertyObjectManagerWithPeerBag
    {

        /// <summary>
        /// Construct a PropertyObjectManager.
        /// </summary>
        /// <param name="propertyId">The property ID of this property.</param>
        /// <param name="remotePropertyId">The property ID of the remote property.</param>
        /// <param name="remoteProvider">The remote property provider.</param>
        /// <param name="valueType">The value type expected, for value checks and conversion.</param>
        public PropertyObjectManagerProxyObject(PropertyPath propertyId, PropertyPath remotePropertyId, IPropertyBagProvider remoteProvider, Type valueType)
        {
            // The provider is checked before its PropertyBag is read; the bag it returns is
            // assigned as is.
            if (remoteProvider == null)
                throw new ArgumentNullException("remoteProvider");

            // FullPath, RemotePropertyFullPath and RemoteBag must all be set before
            // AttachToRemotePropertyManager runs, because the lookup casts RemoteBag and searches
            // it by RemotePropertyFullPath.
            FullPath = propertyId;
            RemotePropertyFullPath = remotePropertyId;
            RemoteBag = remoteProvider.PropertyBag;
            // A null valueType makes ConvertFromObject and ConvertFromJSON defer to the remote
            // manager's own conversion.
            this.valueType = valueType;
            AttachToRemotePropertyManager();
        }

        /// <summary>
        /// Construct a PropertyObjectManager.
        /// </summary>
        /// <param name="propertyId">The property ID of this property.</param>
        /// <param name="remotePropertyId">The property ID of the remote property.</param>
        /// <param name="remoteProvider">The remote property provider.</param>
        public PropertyObjectManagerProxyObject(PropertyPath propertyId, PropertyPath remotePropertyId, IPropertyBagProvider remoteProvider) :
            this (propertyId, remotePropertyId, remoteProvider, null)
        {
        }

        /// <summary>
        /// Construct a PropertyObjectManager.
        /// </summary>
        /// <param name="propertyId">The property ID of this property.</param>
        /// <param name="remotePropertyId">The property ID of the remote property.</param>
        /// <param name="remoteBag">The remote property bag.</param>
        /// <param name="valueType">The value type expected, for value checks and conversion.</param>
        public PropertyObjectManagerProxyObject(PropertyPath propertyId, PropertyPath remotePropertyId, IPropertyBag remoteBag, Type valueType)
        {
            // Same guard as the provider overload; setting RemoteBag below also subscribes to its
            // CollectionChanged event.
            if (remoteBag == null)
                throw new ArgumentNullException("remoteBag");

            FullPath = propertyId;
            RemotePropertyFullPath = remotePropertyId;
            RemoteBag = remoteBag;
            this.valueType = valueType;
            AttachToRemotePropertyManager();
        }

        /// <summary>
        /// Construct a PropertyObjectManager.
        /// </summary>
        /// <param name="propertyId">The property ID of this property.</param>
        /// <param name="remotePropertyId">The property ID of the remote property.</param>
        /// <param name="remoteBag">The remote property bag.</param>
        public PropertyObjectManagerProxyObject(PropertyPath propertyId, PropertyPath remotePropertyId, IPropertyBag remoteBag) :
            this(propertyId, remotePropertyId, remoteBag, null)
        {
        }

        /// <summary>
        /// Only KeyNotFoundException is caught, so a remote property that does not exist yet leaves
        /// the manager null and construction still succeeds; any other failure, including a bag
        /// that does not implement IPropertyObjectManagerCollection, propagates to the caller.
        /// </summary>
        private void AttachToRemotePropertyManager()
        {
            try
            {
                var remoteBagManagerColl = (IPropertyObjectManagerCollection)RemoteBag;
                RemotePropertyManager = remoteBagManagerColl.GetObjectManager(RemotePropertyFullPath);
            }
            catch (KeyNotFoundException)
            {
                RemotePropertyManager = null;
            }
        }

        private void OnPropertyChanged(PropertyObjectChangedEventArgs e)
        {
            // The handler is copied to a local first so the null check and the call use the same
            // delegate.
            EventHandler<PropertyObjectChangedEventArgs> handler = PropertyChanged;
            if (handler != null)
                handler(this, e);
        }

        private PropertyPath FullPath { get; set; }

        private IPropertyBag remoteBag;

        private IPropertyBag RemoteBag
        {
            get { return remoteBag; }
            // The setter unsubscribes from the old bag before storing the new one, so reassigning
            // never leaves a second handler attached and assigning null detaches completely.
            set
            {
                if (RemoteBag != null)
                    RemoteBag.CollectionChanged -= OnRemoteBagCollectionChanged;
                remoteBag = value;
                if (RemoteBag != null)
                    RemoteBag.CollectionChanged += OnRemoteBagCollectionChanged;
            }
        }

        /// <summary>
        /// Only entries whose ChildPath equals the remote path as a string are handled, and the
        /// first match returns, so later entries in the same event are ignored.
        /// </summary>
        private void OnRemoteBagCollectionChanged(object sender, PropertyCollectionChangedEventArgs e)
        {
            foreach (var propertyChangedEventArgs in e.PropertyChangedEventArgs)
            {
                if (!propertyChangedEventArgs.FullPath.ChildPath.Equals((string)RemotePropertyFullPath))
                    continue;

                switch (propertyChangedEventArgs.ChangeType)
                {
                    case PropertyCollectionChangeType.PropertyAdded:
                        // Re-resolving goes through the RemotePropertyManager setter, which also
                        // subscribes to the new manager's PropertyChanged.
                        AttachToRemotePropertyManager();
                        return;

                    case PropertyCollectionChangeType.PropertyRemoved:
                        RemotePropertyManager = null;
                        return;

                    default:
                        // Any change type other than added or removed for the watched property
                        // throws from inside the event handler.
                        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Unhandled change type: {0}",
                            propertyChangedEventArgs.ChangeType));
                }
            }
        }


        private PropertyPath RemotePropertyFullPath { get; set; }

        private IPropertyObjectManager remotePropertyManager;

        private IPropertyObjectManager RemotePropertyManager
        {
            get { return remotePropertyManager; }
            // Like RemoteBag, moving the PropertyChanged subscription here means every assignment,
            // including the null from PropertyRemoved or Dispose, keeps exactly one handler on the
            // current manager.
            set
            {
                if (RemotePropertyManager != null)
                    RemotePropertyManager.PropertyChanged -= RemotePropertyManager_PropertyChanged;
                remotePropertyManager = value;
                if (RemotePropertyManager != null)
                    RemotePropertyManager.PropertyChanged += RemotePropertyManager_PropertyChanged;
            }
        }

        void RemotePropertyManager_PropertyChanged(object sender, PropertyObjectChangedEventArgs e)
        {
            // Listeners see the proxy's FullPath instead of the remote path; change type and state
            // pass through unchanged.
            OnPropertyChanged(new PropertyObjectChangedEventArgs(FullPath, e.ChangeType, e.State));
        }

        private void ThrowIfPropertyNotAvailable()
        {
            if (RemotePropertyManager == null)
                throw new PropertyNotAvailableException(FullPath);
        }

        #region IPropertyObjectManager Members

        /// <summary>
        /// A new info object is built on each read. When the local path carries a
        /// PropertyAttribute, its non-null display string, units and format string override the
        /// remote values, while data type, access type, retrieval type and capability always come
        /// from the remote info. For example, an attribute with Units set and DisplayString null
        /// keeps the remote display name but shows the attribute's units.
        /// </summary>
        public PropertyObjectInfo PropertyObjectInfo
        {
            get
            {
                ThrowIfPropertyNotAvailable();
                var remotePropertyInfo = RemotePropertyManager.PropertyObjectInfo;

                PropertyObjectInfo propertyInfo = remotePropertyInfo;
                if (FullPath.PropertyAttribute != null)
                {
                    propertyInfo =
                        new PropertyObjectInfo(FullPath,
                        FullPath.PropertyAttribute.DisplayString ?? remotePropertyInfo.DisplayName,
                        remotePropertyInfo.ObjectDataType,
                        FullPath.PropertyAttribute.Units ?? remotePropertyInfo.Units,
                        remotePropertyInfo.AccessType,
                        remotePropertyInfo.RetrivalType,
                        FullPath.PropertyAttribute.FormatString ?? remotePropertyInfo.FormatString,
                        remotePropertyInfo.Capability);
                }

                return new PropertyObjectInfo(FullPath, propertyInfo);
            }
        }

        public PropertyObject GetObject()
        {
            ThrowIfPropertyNotAvailable();
            // The remote object is passed to RenamePropertyId with the local FullPath before it is
            // returned.
            return RemotePropertyManager.GetObject().RenamePropertyId(FullPath);
        }

        public void SetObject(object value, ValueEncoding valueEncoding)
        {
            ThrowIfPropertyNotAvailable();
            // Encoding and conversion are left entirely to the remote manager.
            RemotePropertyManager.SetObject(value, valueEncoding);
        }

        public bool ExecuteObject(TimeSpan? timeout)
        {
            ThrowIfPropertyNotAvailable();
            return RemotePropertyManager.ExecuteObject(timeout);
        }

        private Type valueType;

        /// <summary>
        /// With a valueType, conversion uses the shared static ConvertFromObject for that type
        /// rather than the remote manager, yet the remote manager must still be present because the
        /// availability check runs first.
        /// </summary>
        public object ConvertFromObject(object value)
        {
            ThrowIfPropertyNotAvailable();
            if (valueType == null)
                return RemotePropertyManager.ConvertFromObject(value);

            return NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.PropertyObjectManagers.PropertyObjectManager.ConvertFromObject(value, valueType);
        }

        public object ConvertFromJSON(string value)
        {
            ThrowIfPropertyNotAvailable();
            if (valueType == null)
                return RemotePropertyManager.ConvertFromJSON(value);

            // The trailing false is the same third argument the typed managers pass to
            // ConvertFromJSON.
            return NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.PropertyObjectManagers.PropertyObjectManager.ConvertFromJSON(value, valueType, false);
        }

        public void SetCapability(NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities.ICapability capability)
        {
            // Capabilities of a proxied property are always rejected here; they can only be set
            // through the manager that owns the property.
            throw new InvalidOperationException("Only the property owner can change the capabilities.");
        }

        public event EventHandler<PropertyObjectChangedEventArgs> PropertyChanged;

        #endregion

        #region IPropertyOwner Members

        /// <summary>
        /// Gets the PropertyBag for this property.
        /// </summary>
        public IPropertyBag GetPeerBag()
        {
            // The backing field is returned directly, so after Dispose this is null.
            return remoteBag;
        }

        /// <summary>
        /// A reference guid for the peer bag.
        /// </summary>
        public Guid PeerBagReference
        {
            get { return remoteBag.Reference; }
        }

        #endregion

        #region IDisposable Members

        ~PropertyObjectManagerProxyObject()
        {
            Dispose(false);
        }

        /// <summary>
        /// Runs from the finalizer too; clearing RemoteBag unsubscribes from the bag's event. The
        /// remote manager subscription is removed as well.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            RemoteBag = null;
            RemotePropertyManager = null;
        }

        public void Dispose()
        {
            Dispose(true);

            // Finalization is suppressed so Dispose(false) does not run again from the finalizer
            // after an explicit Dispose.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}

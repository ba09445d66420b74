/*
 * Keeps a locked map from property paths to property object managers, through which callers
 * register typed properties, read, write and execute them, and receive change events. A path that
 * is not a direct key falls back to its root. When that root is a child bag, the request is
 * forwarded to the child bag with the child part of the path, so nested bags form one addressable
 * tree. Batch writes go through write collections: registered validators run first, then pairs are
 * grouped into consecutive working sets that target either this bag or one peer bag, the peer bags
 * are locked together, and each set is validated and then applied locally or forwarded to its
 * peer. Each bag not excluded is registered in the shared PropertyBagInventory under a new GUID
 * reference when it is built and removed on dispose, and that reference also decides equality.
 */
#pragma warning disable 420
#pragma warning disable 1591

using log4net;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    /// <summary>
    /// Exposes its managers both as an IPropertyBag and, through an explicit interface member, as a
    /// collection from which a manager can be fetched by path. Add, Remove, the Get, Set and
    /// Execute members and the write-collection members take syncObject before they touch the map.
    /// </summary>
    public class PropertyBag : IPropertyBag, PropertyObjectManagers.IPropertyObjectManagerCollection
    {
        /// <summary>
        /// Type-named logger for debug traces of adds, removes and lookups and for some warnings;
        /// lookup, conversion and invocation errors are written to logConsole instead.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly ILog logConsole = LogManager.GetLogger("Console");

        /// <summary>
        /// Keyed by each manager's PropertyObjectInfo.FullPath at the time it is added, so a path
        /// can appear only once; descendants of child bags are not stored here but reached through
        /// their child-bag manager.
        /// </summary>
        private readonly Dictionary<PropertyPath, IPropertyObjectManager> properties = new Dictionary<PropertyPath, IPropertyObjectManager>();
        /// <summary>
        /// Guards properties and the write-collection flow, and is handed out through SyncObject so
        /// a parent bag can hold it while it forwards a batch write. Monitor locks are re-entrant,
        /// so forwarded calls that lock it again on the same thread do not block.
        /// </summary>
        private readonly object syncObject = new Object();
        /// <summary>
        /// Named validators that see a whole write collection, in the order they were added, before
        /// any working sets are built; entries whose validator is null are skipped.
        /// </summary>
        private readonly List<Tuple<string, Validator>> validators = new List<Tuple<string, Validator>>();

        /// <summary>
        /// Uses path unchanged as the bag's Name; a null path throws before anything is registered
        /// in the inventory.
        /// </summary>
        public PropertyBag(string path, bool excludeFromInventory)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            Initialize(path, excludeFromInventory);
        }
        /// <summary>
        /// Names the bag as the descriptor's Id, a dot, then its Category, so an Id of Pump with a
        /// Category of Sensor gives the name Pump.Sensor.
        /// </summary>
        public PropertyBag(IComponentDescriptor descriptor, bool excludeFromInventory)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            Initialize(descriptor.Id + "." + descriptor.Category, excludeFromInventory);
        }

        /// <summary>
        /// Finalizer path: the managers are not cleared, and only the removal of the inventory
        /// entry is attempted.
        /// </summary>
        ~PropertyBag()
        {
            Dispose(false);
        }

        /// <summary>
        /// Used when GetObjects reads every readable property. A manager that throws is logged and
        /// replaced by a PropertyObject with a null value, change reference 0 and the current time,
        /// so one failing property does not abort the whole read.
        /// </summary>
        private static PropertyObject GetPropertyObject(IPropertyObjectManager manager)
        {
            try
            {
                return manager.GetObject();
            }
            catch (Exception exc)
            {
                logConsole.Error("[PropertyBag] Getting value of " + (string)manager.PropertyObjectInfo.FullPath + " blew up", exc);
            }
            return new PropertyObject(manager.PropertyObjectInfo, null, 0L, DateTime.Now);
        }

        /// <summary>
        /// Converts value in place to the type the manager expects, according to the encoding, and
        /// reports success. On failure it logs and returns false, and value keeps what it held
        /// before the conversion threw.
        /// </summary>
        private static bool TryConvertValueToExpectedType(IPropertyObjectManager manager, ref object value, ValueEncoding valueEncoding)
        {
            try
            {
                switch (valueEncoding)
                {
                    // None means the value is already in its final type, so nothing is converted
                    // and the result is true.
                    case ValueEncoding.None:
                        break;
                    // Json strings are parsed by the manager; a non-string under Json is handled
                    // as an object that is already decoded.
                    case ValueEncoding.Json:
                        if (value is string)
                        {
                            value = manager.ConvertFromJSON(value as string);
                        }
                        else
                        {
                            value = manager.ConvertFromObject(value);
                        }
                        break;
                    // Unknown and every other encoding go through ConvertFromObject.
                    default:
                        value = manager.ConvertFromObject(value);
                        break;
                }
                return true;
            }
            catch (Exception exc)
            {
                logConsole.Error(string.Format(CultureInfo.InvariantCulture, "[PropertyBag] Error converting the value {0}, type: {1}, property: {2}", value, value == null ? null : value.GetType(), manager.PropertyObjectInfo.FullPath), exc);
                return false;
            }
        }

        /// <summary>
        /// Called only from the two constructors. Reference is a fresh GUID for each bag. Unless
        /// the bag is excluded, a read-write child-bag manager that points at this bag is added to
        /// the shared inventory under that reference, and Dispose later removes that entry.
        /// </summary>
        private void Initialize(string name, bool excludeFromInventory)
        {
            Name = name;

            Reference = Guid.NewGuid();

            if (!excludeFromInventory)
            {
                log.DebugFormat("[PropertyBag: {0}] Adding the property bag, #bags before: {1}", Name, PropertyBagInventory.Instance.properties.Count);
                PropertyBagInventory.Instance.Add(PropertyObjectManagers.Generic.PropertyObjectManagerChildBag.Create(Reference, PropertyObjectAccessType.ReadWrite, this, Name));
            }
        }

        /// <summary>
        /// Identity of the bag: Equals and GetHashCode compare only this value, and the inventory
        /// entry is keyed by its string form.
        /// </summary>
        public Guid Reference {get; private set;}
        public string Name {get; private set;}


        /// <summary>
        /// Central registration point used by every Add helper and by AddRange. Under the lock it
        /// rejects a duplicate FullPath, stores the manager, relays its PropertyChanged events and
        /// raises one CollectionChanged event. That event is raised while the lock is still held,
        /// so its handlers run inside it.
        /// </summary>
        public void Add(IPropertyObjectManager propertyObjectManager)
        {
            if (propertyObjectManager == null)
            {
                throw new ArgumentNullException("propertyObjectManager", "propertyObjectManager must be provided");
            }

            lock (syncObject)
            {
                var path = propertyObjectManager.PropertyObjectInfo.FullPath;

                // A duplicate path throws ArgumentException after a warning that lists every
                // existing key, and the bag is left unchanged.
                if (properties.ContainsKey(path))
                {
                    logConsole.WarnFormat("[PropertyBag: {0}] Property, {1}, already exists, here is your bag: " + Environment.NewLine + "{2}",
                                   Name, path, string.Join(", \r\n", properties.Keys.Select((PropertyPath k) => k.ToString()).ToArray()));
                    throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Property [{0}] already exists in the PropertyBag [{1}]", path, Name));
                }

                properties.Add(path, propertyObjectManager);

                // Remove and Clear undo this subscription; without it, the manager's changes would
                // not reach this bag's PropertyChanged.
                propertyObjectManager.PropertyChanged += OnPropertyObjectManager_PropertyChanged;

                // check to see if we should send peer bag info

                var peerAccesor = propertyObjectManager as IPropertyObjectManagerChildBag;

                IEnumerable<PropertyChangedEventArgs> collectionChanges;
                // A child-bag manager brings a whole subtree. The event lists the child-bag entry
                // itself, followed by each descendant of its peer bag with that descendant's path
                // prefixed by the child-bag path, so listeners learn the full addressable set in
                // one notification.
                if (peerAccesor != null)
                {
                    var infos = new List<PropertyObjectInfo>{new PropertyObjectInfo( propertyObjectManager.PropertyObjectInfo)};
                    PropertyPath root_id = propertyObjectManager.PropertyObjectInfo.FullPath;
                    infos.AddRange(peerAccesor.GetPeerBag().GetAvailableObjectsAndDescendants()
                        .Select(pi => new PropertyObjectInfo(
                          new PropertyPath( root_id, pi.FullPath),
                          pi.DisplayName,
                          pi.ObjectDataType,
                          pi.Units,
                          pi.AccessType,
                          pi.RetrivalType,
                          pi.FormatString,
                          pi.Capability)));

                    collectionChanges = infos.Select(pi => new PropertyChangedEventArgs(pi.FullPath, PropertyCollectionChangeType.PropertyAdded, pi));
                    RaisePropertyBagCollectionChange(new PropertyCollectionChangedEventArgs(collectionChanges));
                    // Returns early so the single-property event below is not raised as well.
                    return;
                }

                // Listeners receive a new PropertyObjectInfo constructed from the manager's info,
                // not the manager's own instance.
                var propertyObjectInfo = new PropertyObjectInfo(propertyObjectManager.PropertyObjectInfo);
                var collectionChange = new PropertyChangedEventArgs(propertyObjectInfo.FullPath, PropertyCollectionChangeType.PropertyAdded,
                                                                    propertyObjectInfo);
                RaisePropertyBagCollectionChange(new PropertyCollectionChangedEventArgs(new[] { collectionChange }));
            }
        }

        /// <summary>
        /// Read-only cached property. The id becomes a path through PropertyPath.Create, and the
        /// manager is returned so the caller keeps a handle on it.
        /// </summary>
        public IPropertyObjectManager AddCachedProperty<TId, TValue>(TId propertyId, Func<TValue> getAccessor)
        {
            return AddCachedProperty(PropertyPath.Create(propertyId), getAccessor);
        }
        public IPropertyObjectManager AddCachedProperty<TValue>(PropertyPath propertyPath, Func<TValue> getAccessor)
        {
            IPropertyObjectManager pom = new PropertyObjectManagers.Generic.PropertyObjectManagerCachedValue<TValue>(propertyPath, PropertyObjectAccessType.Read, getAccessor, null, null);
            Add(pom);

            return pom;
        }

        public IPropertyObjectManager AddCachedProperty<TId, TValue>(TId propertyId, Func<TValue> getAccessor, Action<TValue> setAccessor)
        {
            return AddCachedProperty(PropertyPath.Create(propertyId), getAccessor, setAccessor);
        }
        /// <summary>
        /// Read-write variant of the cached property; both accessors are handed to the manager.
        /// </summary>
        public IPropertyObjectManager AddCachedProperty<TValue>(PropertyPath id, Func<TValue> getAccessor, Action<TValue> setAccessor)
        {
            IPropertyObjectManager pom = new PropertyObjectManagers.Generic.PropertyObjectManagerCachedValue<TValue>(id, PropertyObjectAccessType.ReadWrite, getAccessor, setAccessor, null);
            Add(pom);

            return pom;
        }

        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification="Njah")]
        public IPropertyObjectManager AddCachedProperty<TId, TRemoteBagId, TValue>(TId propertyId,
                                                                                   TRemoteBagId remoteId,
                                                                                   IPropertyBagProvider provider, 
                                                                                   PropertyObjectAccessType accessType)
            where TRemoteBagId : IComparable
        {
            // Converts both ids to paths and defers to the PropertyPath overload.
            return AddCachedProperty<TValue>(PropertyPath.Create(propertyId), PropertyPath.Create(remoteId), provider, accessType);
        }

        /// <summary>
        /// Mirrors a property of another bag through a cached manager. The delegates capture
        /// provider and remoteId and fetch provider.PropertyBag at each read or write, so they
        /// always use the bag the provider exposes at that moment.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Method to make client code simpler.  Easier than having to have typeof(x) in parameter list.")]
        public IPropertyObjectManager AddCachedProperty<TValue>(PropertyPath propertyPath,
                                                                PropertyPath remoteId,
                                                                IPropertyBagProvider provider,
                                                                PropertyObjectAccessType accessType)
        {
            Func<TValue> value_getter = null;
            Action<TValue> value_setter = null;
            // Read gets only a getter, Write only a setter and ReadWrite both; any other access
            // type leaves both delegates null.
            switch (accessType)
            {
                case PropertyObjectAccessType.Read:
                    value_getter = delegate { return provider.PropertyBag.GetValue<TValue>(remoteId); };
                    break;
                case PropertyObjectAccessType.Write:
                    value_setter = delegate(TValue v) { provider.PropertyBag.SetValue(remoteId, v); };
                    break;
                case PropertyObjectAccessType.ReadWrite:
                    value_getter = delegate { return provider.PropertyBag.GetValue<TValue>(remoteId); };
                    value_setter = delegate(TValue v) { provider.PropertyBag.SetValue(remoteId, v); };
                    break;
            }
     
            IPropertyObjectManager pom = new PropertyObjectManagers.Generic.PropertyObjectManagerCachedValue<TValue>(propertyPath, accessType, value_getter, value_setter, null);

            Add(pom);

            // Looks the remote property up as a query string, so an exact path wins and the regex
            // fallback of FindObjectInformation applies otherwise. When a capability is found it
            // is copied to the new local property, which must already be added because
            // SetCapability needs the key.
            var remote_inf = provider.PropertyBag.FindObjectInformation((string)remoteId);
            if (remote_inf != null && remote_inf.Capability != null)
            {
                SetCapability(propertyPath, remote_inf.Capability);
            }

            return pom;
        }

        public IPropertyObjectManager AddNotifiableProperty<TId, TValue>(TId propertyId, Func<TValue> getAccessor)
        {
            return AddNotifiableProperty(PropertyPath.Create(propertyId), getAccessor);
        }
        /// <summary>
        /// Registers a PropertyObjectManagerNotifiableValue built around getAccessor.
        /// </summary>
        public IPropertyObjectManager AddNotifiableProperty<TValue>(PropertyPath propertyPath, Func<TValue> getAccessor)
        {
            IPropertyObjectManager pom = new PropertyObjectManagers.Generic.PropertyObjectManagerNotifiableValue<TValue>(propertyPath, getAccessor);
            Add(pom);

            return pom;
        }
        /// <summary>
        /// Proxies the peer's property that has the same enum id, with T passed as the value type.
        /// Failures are logged with this bag's name and rethrown unchanged.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Method to make client code simpler.  Easier than having to have typeof(x) in parameter list.")]
        public IPropertyObjectManager AddPeerPropertyObject<T>(IPropertyBagProvider provider, Enum id)
        {
            try { 
                return AddProxyProperty(id, id, provider, typeof(T));
            }
            catch (Exception ex)
            {
                log.Error(string.Format(CultureInfo.InvariantCulture, "[PropertyBag: {0}] Failed to add proxy property, id: {1}", Name, id), ex);
                throw;
            }
        }

        /// <summary>
        /// Same as the overload above, except that the local and remote paths are both the enum id
        /// placed under rootPath.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "Method to make client code simpler.  Easier than having to have typeof(x) in parameter list.")]
        public IPropertyObjectManager AddPeerPropertyObject<T>(IPropertyBagProvider provider, PropertyPath rootPath, Enum id)
        {
            var path = PropertyPath.Create(rootPath, id);
            try
            {
                return AddProxyProperty(path, path, provider, typeof(T));
            }
            catch (Exception ex)
            {
                log.Error(string.Format(CultureInfo.InvariantCulture, "[PropertyBag: {0}] Failed to add proxy property, path: {1}", Name, path), ex);
                throw;
            }
        }

        /// <summary>
        /// Adds a proxy for each descendant of the provider's bag whose root path equals rootPath
        /// and that has a child part, using the same path locally and remotely. ToArray reads the
        /// peer tree once before the loop. A path already present here makes Add throw and stops
        /// the loop, and proxies added before it remain.
        /// </summary>
        public void AddAllPeerProperties(IPropertyBagProvider provider, string rootPath)
        {
            foreach (var peerItem in provider.PropertyBag.GetAvailableObjectsAndDescendants().Where(c => c.FullPath.RootPath == rootPath && c.FullPath.HasChild).ToArray())
            {
                AddProxyProperty(peerItem.FullPath, peerItem.FullPath, provider);
            }
        }
        /// <summary>
        /// Overload that takes the remote IPropertyBag directly instead of a provider; no value
        /// type is given.
        /// </summary>
        public IPropertyObjectManager AddProxyProperty<TId, TRemoteBagId>(TId propertyId, TRemoteBagId remoteId, IPropertyBag provider) where TRemoteBagId : IComparable
        {   
            IPropertyObjectManager pom = new PropertyObjectManagers.Generic.PropertyObjectManagerProxyObject(PropertyPath.Create(propertyId), PropertyPath.Create(remoteId), provider, null);
            Add(pom);

            return pom;
        }
        public IPropertyObjectManager AddProxyProperty<TId, TRemoteBagId>(TId propertyId, TRemoteBagId remoteId, IPropertyBagProvider provider) where TRemoteBagId : IComparable
        {
            // No value type is passed, so the manager receives null for it.
            return AddProxyProperty(propertyId, remoteId, provider, null);
        }
        public IPropertyObjectManager AddProxyProperty<TId, TRemoteBagId>(TId propertyId, TRemoteBagId remoteId, IPropertyBagProvider provider, Type valueType) where TRemoteBagId : IComparable
        {
            return AddProxyProperty(PropertyPath.Create(propertyId), PropertyPath.Create(remoteId), provider, valueType);
        }

        public IPropertyObjectManager AddProxyProperty(PropertyPath propertyPath, PropertyPath remotePropertyPath, IPropertyBagProvider provider)
        {
            return AddProxyProperty(propertyPath, remotePropertyPath, provider, null);
        }
        /// <summary>
        /// Every provider-based proxy overload ends here; valueType may be null.
        /// </summary>
        public IPropertyObjectManager AddProxyProperty(PropertyPath propertyPath, PropertyPath remotePropertyPath, IPropertyBagProvider provider, Type valueType)
        {
            IPropertyObjectManager pom = new PropertyObjectManagers.Generic.PropertyObjectManagerProxyObject(propertyPath, remotePropertyPath, provider, valueType);
            Add(pom);

            return pom;
        }

        public IPropertyObjectManager AddStaticProperty<TId, TValue>(TId propertyId, Func<TValue> getAccessor)
        {
            return AddStaticProperty(PropertyPath.Create(propertyId), getAccessor);
        }
        /// <summary>
        /// Registers a PropertyObjectManagerStaticValue around getAccessor.
        /// </summary>
        public IPropertyObjectManager AddStaticProperty<TValue>(PropertyPath propertyPath, Func<TValue> getAccessor)
        {
            IPropertyObjectManager pom = new PropertyObjectManagers.Generic.PropertyObjectManagerStaticValue<TValue>(propertyPath, getAccessor);
            Add(pom);

            return pom;
        }

        // dynamic access to the underlying properties
        public IPropertyObjectManager AddDynamicProperty<TId, TValue>(TId propertyId, Func<TValue> getAccessor)
        {
            return AddDynamicProperty(PropertyPath.Create(propertyId), getAccessor);
        }
        /// <summary>
        /// Dynamic storage. The access type follows the delegates supplied: Read here, ReadWrite
        /// when a setter is added, and Write when only a setter is given.
        /// </summary>
        public IPropertyObjectManager AddDynamicProperty<TValue>(PropertyPath id, Func<TValue> getAccessor)
        {
            IPropertyObjectManager pom = new PropertyObjectManagers.Generic.PropertyObjectManager<TValue>(id, PropertyObjectAccessType.Read, PropertyObjectStorageType.Dynamic, getAccessor, null, null, null);
            Add(pom);

            return pom;
        }

        public IPropertyObjectManager AddDynamicProperty<TId, TValue>(TId propertyId, Func<TValue> getAccessor, Action<TValue> setAccessor)
        {
            return AddDynamicProperty(PropertyPath.Create(propertyId), getAccessor, setAccessor);
        }
        public IPropertyObjectManager AddDynamicProperty<TValue>(PropertyPath propertyPath, Func<TValue> getAccessor, Action<TValue> setAccessor)
        {
            IPropertyObjectManager pom = new PropertyObjectManagers.Generic.PropertyObjectManager<TValue>(propertyPath, PropertyObjectAccessType.ReadWrite, PropertyObjectStorageType.Dynamic, getAccessor, setAccessor, null, null);
            Add(pom);

            return pom;
        }

        public IPropertyObjectManager AddDynamicProperty<TId, TValue>(TId propertyId, Action<TValue> setAccessor)
        {
            return AddDynamicProperty(PropertyPath.Create(propertyId), setAccessor);
        }
        public IPropertyObjectManager AddDynamicProperty<TValue>(PropertyPath propertyPath, Action<TValue> setAccessor)
        {
            IPropertyObjectManager pom = new PropertyObjectManagers.Generic.PropertyObjectManager<TValue>(propertyPath, PropertyObjectAccessType.Write, PropertyObjectStorageType.Dynamic, null, setAccessor, null, null);
            Add(pom);

            return pom;
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Njah")]
        public IPropertyObjectManager AddCommandProperty<TId>(TId propertyId, Func<TimeSpan?, bool> executer)
        {
            return AddCommandProperty(PropertyPath.Create(propertyId), executer);
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Njah")]
        public IPropertyObjectManager AddCommandProperty(PropertyPath propertyPath, Func<TimeSpan?, bool> executer)
        {
            IPropertyObjectManager pom = new PropertyObjectManagers.Generic.PropertyObjectManagerCommand(propertyPath, executer);
            Add(pom);

            return pom;
        }

        public IPropertyObjectManager AddChildbagProperty<TId>(TId propertyId, IPropertyBag childBag)
        {
            return AddChildbagProperty(PropertyPath.Create(propertyId), childBag);
        }
        /// <summary>
        /// Nests childBag under propertyPath. Add then announces the child bag together with its
        /// current descendants, and later calls whose path is not a direct key are forwarded into
        /// the child bag by its root.
        /// </summary>
        public IPropertyObjectManager AddChildbagProperty(PropertyPath propertyPath, IPropertyBag childBag)
        {
            IPropertyObjectManager pom = PropertyObjectManagers.Generic.PropertyObjectManagerChildBag.Create(propertyPath, PropertyObjectAccessType.ReadWrite, childBag);
            Add(pom);

            return pom;
        }

        public IPropertyObjectManager AddBagStoredProperty<TId, TValue>(TId propertyId, TValue defaultValue)
        {
            return AddBagStoredProperty(PropertyPath.Create(propertyId), defaultValue);
        }
        /// <summary>
        /// Access defaults to ReadWrite.
        /// </summary>
        public IPropertyObjectManager AddBagStoredProperty<TValue>(PropertyPath propertyPath, TValue defaultValue)
        {
            return AddBagStoredProperty(propertyPath, defaultValue, PropertyObjectAccessType.ReadWrite);
        }

        public IPropertyObjectManager AddBagStoredProperty<TId, TValue>(TId propertyId, TValue defaultValue, PropertyObjectAccessType propertyObjectAccessType)
        {
            return AddBagStoredProperty(PropertyPath.Create(propertyId), defaultValue, propertyObjectAccessType);
        }
        /// <summary>
        /// The value lives in the manager itself and starts at defaultValue.
        /// </summary>
        public IPropertyObjectManager AddBagStoredProperty<TValue>(PropertyPath propertyPath, TValue defaultValue, PropertyObjectAccessType propertyObjectAccessType)
        {
            IPropertyObjectManager pom = new PropertyObjectManagers.Generic.PropertyObjectManagerLocalStoredProperty<TValue>(propertyPath, propertyObjectAccessType, defaultValue);
            Add(pom);

            return pom;
        }

        /// <summary>
        /// Adds the other bag's managers to this one, one at a time through Add, so each raises its
        /// own collection event. A duplicate path throws partway, after the earlier managers are
        /// already added. The same manager instances then belong to both bags. Add takes the lock
        /// again on the same thread, which Monitor allows.
        /// </summary>
        public void AddRange(PropertyBag bag)
        {
            if (bag == null)
            {
                throw new ArgumentNullException("bag", "bag must be provided");
            }


            lock (syncObject)
            {
                foreach (var pom in bag.properties.Values)
                {
                    Add(pom);
                }
            }
        }


        public bool Remove<TId>(TId propertyId)
        {
            return Remove(PropertyPath.Create(propertyId));
        }
        /// <summary>
        /// Unsubscribes, drops the entry and raises PropertyRemoved events shaped like the ones Add
        /// raised, including the child bag's descendants for a child-bag manager. The manager is
        /// not disposed. Returns false after a warning when the path is not a direct key, so
        /// descendants of child bags cannot be removed this way.
        /// </summary>
        public bool Remove(PropertyPath propertyPath)
        {
            if (null == propertyPath)
            {
                throw new ArgumentNullException("propertyPath", "path must be provided");
            }

            lock (syncObject)
            {
                log.DebugFormat("[PropertyBag: {0}] Removing property, {1}, #elements = {2}", Name, propertyPath, properties.Count);
                IPropertyObjectManager propertyObjectManager;
                if (properties.TryGetValue(propertyPath, out propertyObjectManager))
                {
                    propertyObjectManager.PropertyChanged -= OnPropertyObjectManager_PropertyChanged;
                    properties.Remove(propertyPath);

                    var peerAccesor = propertyObjectManager as IPropertyObjectManagerChildBag;

                    if (peerAccesor != null)
                    {
                        var infos = new List<PropertyObjectInfo> { new PropertyObjectInfo(propertyObjectManager.PropertyObjectInfo) };
                        PropertyPath root_id = propertyObjectManager.PropertyObjectInfo.FullPath;
                        infos.AddRange(peerAccesor.GetPeerBag().GetAvailableObjectsAndDescendants()
                            .Select(pi => new PropertyObjectInfo(
                              new PropertyPath(root_id, pi.FullPath),
                              pi.DisplayName,
                              pi.ObjectDataType,
                              pi.Units,
                              pi.AccessType,
                              pi.RetrivalType,
                              pi.FormatString,
                              pi.Capability)));

                        var collectionChanges = infos.Select(pi => new PropertyChangedEventArgs(pi.FullPath, PropertyCollectionChangeType.PropertyRemoved, pi));
                        RaisePropertyBagCollectionChange(new PropertyCollectionChangedEventArgs(collectionChanges));
                    }
                    else
                    {
                        var propertyObjectInfo = new PropertyObjectInfo(propertyObjectManager.PropertyObjectInfo);
                        var collectionChange = new PropertyChangedEventArgs(propertyObjectInfo.FullPath, PropertyCollectionChangeType.PropertyRemoved,propertyObjectInfo);
                        RaisePropertyBagCollectionChange(new PropertyCollectionChangedEventArgs(new[] { collectionChange }));
                    }

                    return true;
                }
 
                log.WarnFormat("[PropertyBag: {0}] Removing property, {1}, FAILED, not in collection, #elements = {2}", Name, propertyPath, properties.Count);
            }

            return false;
        }

        public void SetCapability<TId>(TId propertyId, ICapability capability)
        {
            SetCapability(PropertyPath.Create(propertyId), capability);
        }

        /// <summary>
        /// Exact key only. A missing key is logged and its KeyNotFoundException is rethrown.
        /// </summary>
        public void SetCapability(PropertyPath propertyPath, ICapability capability)
        {
            if (null == propertyPath)
            {
                throw new ArgumentNullException("propertyPath", "id must be provided");
            }

            lock (syncObject)
            {
                IPropertyObjectManager propertyObjectManager;
                try
                {
                    propertyObjectManager = properties[propertyPath];
                }
                catch (KeyNotFoundException)
                {
                    logConsole.ErrorFormat("[PropertyBag: {0}] SetCapability<T>({1}) - key not found", Name, propertyPath);
                    throw;
                }
                propertyObjectManager.SetCapability(capability);
            }
        }


        /// <summary>
        /// Only the direct entries of this bag, returned as the managers' own info objects.
        /// </summary>
        public PropertyObjectInfo[] GetAvailableObjects()
        {
            lock (syncObject)
            {
                return (from p in properties select p.Value.PropertyObjectInfo).ToArray();
            }
        }

        /// <summary>
        /// Flattens the tree: each entry is followed by the entries of its child bag, recursively,
        /// and every nested path is prefixed with the child-bag path through new PropertyPath(root,
        /// child). For a child bag C that holds a child bag X, which in turn holds Y, the result
        /// contains C, C+X and C+X+Y.
        /// </summary>
        public PropertyObjectInfo[] GetAvailableObjectsAndDescendants()
        {
            var infos = new List<PropertyObjectInfo>();
            foreach (var manager in properties.Values)
            {
                infos.Add(new PropertyObjectInfo(manager.PropertyObjectInfo));

                var peerAccesor = manager as IPropertyObjectManagerChildBag;
                if (peerAccesor != null)
                {
                    PropertyPath root_id = manager.PropertyObjectInfo.FullPath;
                    infos.AddRange(peerAccesor.GetPeerBag().GetAvailableObjectsAndDescendants().Select(pi => new PropertyObjectInfo(
                                                                                      new PropertyPath(root_id, pi.FullPath),
                                                                                      pi.DisplayName,
                                                                                      pi.ObjectDataType,
                                                                                      pi.Units,
                                                                                      pi.AccessType,
                                                                                      pi.RetrivalType,
                                                                                      pi.FormatString,
                                                                                      pi.Capability)));

                }
            }
            return infos.ToArray();
        }


        /// <summary>
        /// Resolves a query to one property info. An exact, non-regex match among the direct
        /// entries wins. Otherwise the query becomes a case-insensitive regex matched against every
        /// path in the flattened tree; SingleOrDefault returns null when nothing matches and throws
        /// InvalidOperationException when more than one path matches.
        /// </summary>
        public PropertyObjectInfo FindObjectInformation(string query)
        {
            // let's give direct matches preference, otherwise fall thru to the regex interpretation
            var matched = properties.Values.Select(pm => new { POM = pm, pi = pm.PropertyObjectInfo }).Where(a => a.pi.FullPath.Equals((PropertyPath)query)).Select(a => a.pi).SingleOrDefault();

            if (matched != null)
            {
                return matched;
            }

            //Ensure the query has boundaries... unless the query has specified otherwise
            query = ProcessQueryString(query);

            var regex = new Regex(query, RegexOptions.IgnoreCase);
            return GetAvailableObjectsAndDescendants().Where(p => regex.IsMatch((string)p.FullPath)).SingleOrDefault();
        }

        /// <summary>
        /// Adds word boundaries around a bare query so it matches whole path segments instead of
        /// any substring, trimming leading slash and dot characters first. A query that starts with
        /// \b or ^, ends with \b, or ends with an unescaped $ counts as already anchored and is
        /// returned unchanged.
        /// </summary>
        internal static string ProcessQueryString(string query)
        {
            if (query == null)
            {
                throw new ArgumentNullException("query", "query must be provided");
            }

            // The last test is true when the query does not end in $ at all or ends in an escaped
            // \$, so only a trailing unescaped $ counts as an anchor. For example, /.Temp becomes
            // \bTemp\b, Temp$ and ^Temp stay as they are, and Cost\$ becomes \bCost\$\b.
            if (!query.StartsWith("\\b", StringComparison.OrdinalIgnoreCase) &&
                !query.StartsWith("^", StringComparison.OrdinalIgnoreCase) &&
                !query.EndsWith("\\b", StringComparison.OrdinalIgnoreCase) && query.EndsWith("$", StringComparison.OrdinalIgnoreCase) == query.EndsWith("\\$", StringComparison.OrdinalIgnoreCase))
            {
                query = "\\b" + query.TrimStart('/', '.') + "\\b";
            }
            return query;
        }

        /// <summary>
        /// Reads the requested paths, or every readable one when the array is null, and keeps the
        /// objects whose ChangeReference is greater than the given value; passing 5 returns objects
        /// at 6 and above. Placeholders for failed reads carry 0, so a non-negative reference never
        /// returns them.
        /// </summary>
        public PropertyObject[] GetChangedObjects(PropertyPath[] propertyPaths, long changeReference)
        {
            return GetObjects(propertyPaths).Where(o => o.ChangeReference > changeReference).ToArray();
        }

        public PropertyObject GetObject<TId>(TId propertyId)
        {
            return GetObject(PropertyPath.Create(propertyId));
        }
        /// <summary>
        /// Lookup order shared with GetValue, SetValue and ExecuteObject: the exact key first, then
        /// the root of the path, and a missing root throws KeyNotFoundException. When the manager
        /// found is a child bag and the path has a child part, the read is forwarded to that bag
        /// with the child part, and the result is renamed back to the full path. Manager exceptions
        /// are wrapped in PropertyObjectInvocationException, naming this bag and the path.
        /// </summary>
        public PropertyObject GetObject(PropertyPath propertyPath)
        {
            if (null == propertyPath)
            {
                throw new ArgumentNullException("propertyPath", "propertyPath must be provided");
            }

            lock (syncObject)
            {
                IPropertyObjectManager propertyObjectManager;
                if(!properties.TryGetValue(propertyPath, out propertyObjectManager))
                {
                    if (!properties.TryGetValue((PropertyPath)propertyPath.RootPath, out propertyObjectManager))
                    {
                        logConsole.ErrorFormat("[PropertyBag: {0}] GetObject({1}) - root key not found", Name, propertyPath);
                        throw new KeyNotFoundException((string)propertyPath);
                    }

                }

                var child_bag = propertyObjectManager as PropertyObjectManagers.Generic.PropertyObjectManagerChildBag;



                if (child_bag != null && propertyPath.HasChild)
                {
                    return child_bag.GetPeerBag().GetObject(propertyPath.ChildPath).RenamePropertyId(propertyPath);
                }

                log.DebugFormat(
                    CultureInfo.InvariantCulture , "[PropertyBag: {0}] GetObject path: {1}, obj: {2}", 
                    Name, propertyPath, propertyObjectManager);
                try
                {
                    return propertyObjectManager.GetObject();
                }
                catch (Exception exc)
                {
                    logConsole.Error(
                        string.Format(CultureInfo.InvariantCulture, "[PropertyBag: {0}] Exception thrown when getting the object {1}", Name, propertyPath),
                                    exc);
                    throw new PropertyObjectInvocationException(this, propertyPath, exc);
                }


            }
        }

        /// <summary>
        /// Query-based read built on FindObjectInformation. Returns null when nothing matches or
        /// the match is not readable. A direct entry is read here. A match without a child part is
        /// read through GetObject on its root. A match inside a child bag is resolved by that bag's
        /// own FindObject on the child part and renamed to the combined root and peer path.
        /// </summary>
        public PropertyObject FindObject(string query)
        {
            if (query == null)
            {
                throw new ArgumentNullException("query", "query must be provided");
            }

            var info = FindObjectInformation(query);
            IPropertyObjectManager propertyObjectManager = null;
            if (info != null)
            {
                if (!info.IsReadable())
                {
                    return null;
                }

                if (properties.TryGetValue(info.FullPath, out propertyObjectManager))
                {
                    try
                    {
                        return propertyObjectManager.GetObject();
                    }
                    catch (Exception exc)
                    {
                        logConsole.Error(
                            String.Format(CultureInfo.InvariantCulture , 
                            "[PropertyBag: {0}] Exception thrown when getting the object {1}", Name, info.FullPath), exc);
                        throw new PropertyObjectInvocationException(this, info.FullPath, exc);
                    }
                }

                var path = info.FullPath;
                if (!path.HasChild) return GetObject(path.RootPath);

                // else peer
                try
                {
                    var peer_po = GetPeerBag(path.RootPath).FindObject(path.ChildPath);

                    return peer_po == null ? null : peer_po.RenamePropertyId((PropertyPath)PropertyPath.Combine(path.RootPath, peer_po.FullPath));
                }
                catch (PropertyObjectInvocationException invoke_exception)
                {
                    throw new PropertyObjectInvocationException(this, path, invoke_exception.InnerException);
                }
            }
            return null;
        }


        /// <summary>
        /// A null array reads every readable direct entry, and failing entries become placeholders
        /// through GetPropertyObject. An explicit array must name direct keys only: one unknown
        /// path makes the call throw KeyNotFoundException, and a manager error passes through
        /// unwrapped. ToArray inside the try runs the lookups there, so the KeyNotFoundException is
        /// caught and logged.
        /// </summary>
        public PropertyObject[] GetObjects(PropertyPath[] propertyPaths)
        {
            if (log.IsDebugEnabled)
            {
                log.DebugFormat("[PropertyBag: {0}] GetObjects({1})", Name, 
                    propertyPaths == null ? string.Empty : string.Join(",", propertyPaths.Select(p => p.ToString())));
            }

            lock (syncObject)
            {
                IEnumerable<PropertyObject> propertyObjects;
                if (propertyPaths == null)
                {
                    propertyObjects = properties.Values.Where(p => p.IsReadable()).Select(p => GetPropertyObject(p));
                }
                else
                {
                    try
                    {
                        propertyObjects = propertyPaths.Select(o => properties[o].GetObject()).ToArray();
                    }
                    catch (KeyNotFoundException)
                    {
                        logConsole.ErrorFormat("[PropertyBag: {0}] GetObjects({1}) - One or more keys not found", Name, string.Join(",", propertyPaths.Select(p => p.ToString())));
                        throw;
                    }
                }

                // Runs the lazy query of the null case while the lock is still held.
                return propertyObjects.ToArray();
            }
        }

        /// <summary>
        /// Returns each readable property whose path in the flattened tree matches the query as a
        /// case-insensitive regex, without the word boundaries that FindObjectInformation adds.
        /// Results are grouped by root path and returned in root-path order. Each group's child bag
        /// is fetched once, its entries are resolved by the peer's FindObject, and a peer lookup
        /// that returns null is skipped instead of failing.
        /// </summary>
        public PropertyObject[] FindObjects(string query)
        {
                
            if (query == null)
            {
                throw new ArgumentNullException("query", "query must be provided");
            }

            var regex = new Regex(query.TrimStart('/', '.'), RegexOptions.IgnoreCase);

            var match = new List<PropertyObject>();
            lock (syncObject)
            {
                var peers_and_bases = GetAvailableObjectsAndDescendants().Where(property_id => regex.IsMatch((string)property_id.FullPath) && property_id.IsReadable()).Select(property_id => new { 
                    property_id, // PropertyObjectInfo
                    path = property_id.FullPath // PropertyPath
                }).Select(a => new {
                    a.property_id, // PropertyObjectInfo
                    property_path = a.path, //PropertyPath
                    object_id = a.path.RootPath // string
                }).GroupBy(
                    property => property.object_id // string
                    );

                foreach (var group_properties in peers_and_bases.OrderBy(group_properties => group_properties.Key))
                {
                    IPropertyBag peer_bag = null;
                    foreach (var property in group_properties)
                    {
                        // A child part means the entry lives in a peer bag; an entry without one
                        // is a direct property, read by its root.
                        if (property.property_path.HasChild)
                        {
                            if (peer_bag == null)
                                peer_bag = GetPeerBag(property.object_id);
                            var peer_po = peer_bag.FindObject(property.property_path.ChildPath);
                            if (peer_po != null)
                            {
                                var retunr_value = peer_po.RenamePropertyId( (PropertyPath)PropertyPath.Combine(property.object_id , peer_po.FullPath));
                                match.Add(retunr_value);
                            }
                        }
                        else
                            match.Add(GetObject(property.object_id));
                    }
                }

            }
            return match.ToArray();
        }

        public IPropertyBag GetPeerBag<TId>(TId propertyId)
        {
            return GetPeerBag(PropertyPath.Create(propertyId));
        }
        /// <summary>
        /// Exact key only. The manager must expose a peer bag, otherwise MemberAccessException is
        /// thrown; an unknown key is logged and its KeyNotFoundException is rethrown.
        /// </summary>
        public IPropertyBag GetPeerBag(PropertyPath propertyPath)
        {
            if (null == propertyPath)
            {
                throw new ArgumentNullException("propertyPath", "propertyPath must be provided");
            }

            try
            {
                lock (syncObject)
                {
                    var propertyObjectManager = properties[propertyPath];

                    log.DebugFormat("[PropertyBag: {0}] GetObject({1}) ObjectDataType {2}", Name, propertyPath, propertyObjectManager.PropertyObjectInfo.ObjectDataType);
                    var peerAccessor = propertyObjectManager as IPropertyObjectManagerWithPeerBag;
                    if (peerAccessor != null)
                    {
                        return peerAccessor.GetPeerBag();
                    }

                    throw new MemberAccessException(
                        string.Format(CultureInfo.InvariantCulture, "Trying accessing a child-bag using propertyId = {0} failed as property is no a child-bag", propertyPath));
                }
            }
            catch (KeyNotFoundException)
            {
                logConsole.ErrorFormat("[PropertyBag: {0}] GetObject({1}) - key not found", Name, propertyPath);
                throw;
            }
        }

        public bool TryGetValue<TId, T>(TId propertyId, out T value)
        {
            if (propertyId == null)
            {
                throw new ArgumentNullException("propertyId", "propertyId must be provided");
            }
            return TryGetValue(PropertyPath.Create(propertyId), out value);
        }
        /// <summary>
        /// Read of a direct key that reports failure instead of throwing, with no root fallback and
        /// no forwarding to child bags. A manager typed for exactly T is read directly, and any
        /// other manager goes through the PropertyObject's own TryGetValue. Any exception gives
        /// false with default(T).
        /// </summary>
        public bool TryGetValue<T>(PropertyPath propertyPath, out T value)
        {
            if (null == propertyPath)
            {
                throw new ArgumentNullException("propertyPath", "propertyPath must be provided");
            }
            lock (syncObject)
            {
                IPropertyObjectManager propertyObjectManager;
                
                if (!properties.TryGetValue(propertyPath, out propertyObjectManager))
                {
                    value = default(T);
                    return false;
                }

                try
                {
                    var typedPropertyObjectManager = propertyObjectManager as PropertyObjectManagers.Generic.PropertyObjectManager<T>;

                    if (null == typedPropertyObjectManager)
                    {
                        return propertyObjectManager.GetObject().TryGetValue(out value);
                    }

                    value = typedPropertyObjectManager.GetValue();
                    return true;
                }
                catch
                {
                    value = default(T);
                    return false;
                }
            }
        }

        public T GetValue<TId, T>(TId propertyId)
        {
            return GetValue<T>(PropertyPath.Create(propertyId));
        }

        /// <summary>
        /// Same lookup as GetObject, except that a child-bag manager always forwards with the child
        /// part. A manager typed for T returns its value without conversion. Otherwise the value
        /// comes from the PropertyObject, and failures, casts included, are logged and wrapped in
        /// PropertyObjectInvocationException.
        /// </summary>
        public T GetValue<T>(PropertyPath propertyPath)
        {
            if (null == propertyPath)
            {
                throw new ArgumentNullException("propertyPath", "propertyPath must be provided");
            }

            lock (syncObject)
            {
                IPropertyObjectManager propertyObjectManager;
                if (!properties.TryGetValue(propertyPath, out propertyObjectManager))
                {
                    if (!properties.TryGetValue((PropertyPath)propertyPath.RootPath, out propertyObjectManager))
                    {
                        logConsole.ErrorFormat("[PropertyBag: {0}] GetValue<T>({1}) - root key not found", Name, propertyPath);
                        throw new KeyNotFoundException((string)propertyPath);
                    }
                }

                var child_bag = propertyObjectManager as PropertyObjectManagers.Generic.PropertyObjectManagerChildBag;
                if (child_bag != null)
                {
                    return child_bag.GetPeerBag().GetValue<T>((PropertyPath)propertyPath.ChildPath);
                }

                var typedPropertyObjectManager = propertyObjectManager as PropertyObjectManagers.Generic.PropertyObjectManager<T>;
                log.DebugFormat(
                    CultureInfo.InvariantCulture,
                    "[PropertyBag: {0}] GetValue<T> path: {1}, obj: {2}, pm: {3}", 
                    Name, propertyPath, propertyObjectManager, typedPropertyObjectManager);
                if (null == typedPropertyObjectManager)
                {
                    try
                    {
                        try
                        {
                            return propertyObjectManager.GetObject().GetValue<T>();
                        }
                        catch (InvalidCastException e)
                        {
                            // The object is read again only to name the actual value type in the
                            // log before the exception goes to the outer handler.
                            logConsole.Error(string.Format(CultureInfo.InvariantCulture, "[PropertyBag: {0}] GetValue<T> path: {1}, InvalidCastException: cannot convert from {2} to: {3}", Name, propertyPath, propertyObjectManager.GetObject().Value == null ? null : propertyObjectManager.GetObject().Value.GetType(), typeof(T)), e);
                            throw;
                        }
                    }
                    catch (Exception exc)
                    {
                        logConsole.Error(
                            string.Format(CultureInfo.InvariantCulture, "[PropertyBag: {0}] Exception thrown when getting the object {1}", Name, propertyPath),
                                        exc);
                        throw new PropertyObjectInvocationException(this, propertyPath, exc);
                    }
                }

                return typedPropertyObjectManager.GetValue();
            }
        }

        /// <summary>
        /// TId must be an enum, checked at run time. The enum value is appended as a child to a new
        /// path built from rootPath, and that path is read with GetValue.
        /// </summary>
        public T GetValue<TId, T>(PropertyPath rootPath, TId propertyId)
        {
            if (!typeof(TId).IsEnum)
            {
                throw new InvalidOperationException("Generic type argument is not a System.Enum");
            }
            var appendedPath = new PropertyPath(rootPath);
            appendedPath.AppendChild(propertyId);

            return GetValue<T>(appendedPath);
        }

        /// <summary>
        /// Untyped read of a direct key, with no root fallback and no forwarding to child bags. An
        /// unknown key rethrows KeyNotFoundException, and other failures are wrapped.
        /// </summary>
        public object GetRawValue(PropertyPath propertyPath)
        {
            if (null == propertyPath)
            {
                throw new ArgumentNullException("propertyPath", "propertyPath must be provided");
            }

            lock (syncObject)
            {
                IPropertyObjectManager propertyObjectManager;
                try
                {
                    propertyObjectManager = properties[propertyPath];
                }
                catch (KeyNotFoundException)
                {
                    logConsole.ErrorFormat("[PropertyBag: {0}] GetValue<T>({1}) - key not found", Name, propertyPath);
                    throw;
                }

                try
                {
                    return propertyObjectManager.GetObject().Value;
                }
                catch (Exception exc)
                {
                    logConsole.Error(
                        string.Format(CultureInfo.InvariantCulture, "[PropertyBag: {0}] Exception thrown when getting the object {1}", Name, propertyPath),
                                    exc);
                    throw new PropertyObjectInvocationException(this, propertyPath, exc);
                }
            }
        }

        /// <summary>
        /// Reads go through GetRawValue, which takes direct keys only, but writes go through
        /// SetValue, which also reaches descendants of child bags.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1043:UseIntegralOrStringArgumentForIndexers", Justification="PropertyPath is a string wrapper")] 
        public object this[PropertyPath propertyPath]
        {
            get { return GetRawValue(propertyPath); }
            set { SetValue(propertyPath, value); }
        }

        public void SetValue<TId, T>(TId propertyId, T value)
        {
            SetValue(PropertyPath.Create(propertyId), value);
        }
        /// <summary>
        /// Passes ValueEncoding.Unknown, which is not None, so the write always goes through the
        /// manager's SetObject conversion, even for a typed manager.
        /// </summary>
        public void SetValue<T>(PropertyPath propertyPath, T value)
        {
            SetValue(propertyPath, value, ValueEncoding.Unknown);
        }


        /// <summary>
        /// Enum-only write under a root path, mirroring the matching GetValue overload.
        /// </summary>
        public void SetValue<TId, T>(PropertyPath rootPath, TId propertyId, T value)
        {
            if (!typeof(TId).IsEnum)
            {
                throw new InvalidOperationException("Generic type argument is not a System.Enum");
            }
            var path = new PropertyPath(rootPath);
            path.AppendChild(propertyId);
            SetValue(path, value);
        }

        public void SetValue<TId, T>(TId propertyId, T value, ValueEncoding valueEncoding)
        {
            SetValue(PropertyPath.Create(propertyId), value, valueEncoding);
        }
        /// <summary>
        /// Same lookup as GetValue. The typed SetValue of PropertyObjectManager&lt;T&gt; is used
        /// only for a matching manager with ValueEncoding.None, meaning the value is already
        /// converted; any other encoding lets SetObject convert it. The write collection relies on
        /// this: it converts values while building working sets and then writes them with None.
        /// </summary>
        public void SetValue<T>(PropertyPath propertyPath, T value, ValueEncoding valueEncoding)
        {
            if (null == propertyPath)
            {
                throw new ArgumentNullException("propertyPath", "propertyPath must be provided");
            }

            lock (syncObject)
            {
                IPropertyObjectManager propertyObjectManager;
                if (!properties.TryGetValue(propertyPath, out propertyObjectManager))
                {
                    if (!properties.TryGetValue((PropertyPath)propertyPath.RootPath, out propertyObjectManager))
                    {
                        logConsole.ErrorFormat("[PropertyBag: {0}] SetValue<T>({1}) - root key not found", Name, propertyPath);
                        throw new KeyNotFoundException((string)propertyPath);
                    }
                }

                var child_bag = propertyObjectManager as PropertyObjectManagers.Generic.PropertyObjectManagerChildBag;
                if (child_bag != null)
                {
                    child_bag.GetPeerBag().SetValue((PropertyPath)propertyPath.ChildPath, value, valueEncoding);
                    return;
                }

                var typedPropertyObjectManager = propertyObjectManager as PropertyObjectManagers.Generic.PropertyObjectManager<T>;
                log.DebugFormat(
                    CultureInfo.InvariantCulture,
                    "[PropertyBag: {0}] SetValue<T> path: {1}, value: {2}, obj: {3}, pm: {4}", 
                    Name, propertyPath, value, propertyObjectManager, typedPropertyObjectManager);
                try
                {
                    if (null == typedPropertyObjectManager || valueEncoding != ValueEncoding.None)
                    {
                        propertyObjectManager.SetObject(value, valueEncoding);
                    }
                    else
                    {
                        typedPropertyObjectManager.SetValue(value);
                    }
                }
                catch (Exception exc)
                {
                    logConsole.Error(
                        string.Format(CultureInfo.InvariantCulture, "[PropertyBag: {0}] Exception thrown when setting the object {1}", Name, propertyPath),
                                    exc);
                    throw new PropertyObjectInvocationException(this, propertyPath, exc);
                }
            }
        }


        /// <summary>
        /// Runs a command property using the same exact-or-root lookup and child-bag forwarding as
        /// SetValue. The manager's boolean result is returned, and its exceptions are wrapped.
        /// </summary>
        public bool ExecuteObject(PropertyPath propertyPath, TimeSpan? timeout)
        {
            if (null == propertyPath)
            {
                throw new ArgumentNullException("propertyPath", "propertyPath must be provided");
            }

            lock (syncObject)
            {
                IPropertyObjectManager propertyObjectManager;
                if (!properties.TryGetValue(propertyPath, out propertyObjectManager))
                {
                    if (!properties.TryGetValue((PropertyPath)propertyPath.RootPath, out propertyObjectManager))
                    {
                        logConsole.ErrorFormat("[PropertyBag: {0}] ExecuteObject({1}) - root key not found", Name, propertyPath);
                        throw new KeyNotFoundException((string)propertyPath);
                    }
                }

                var child_bag = propertyObjectManager as PropertyObjectManagers.Generic.PropertyObjectManagerChildBag;
                if (child_bag != null)
                {
                         return child_bag.GetPeerBag().ExecuteObject(propertyPath.ChildPath, timeout);
                }

                log.DebugFormat("[PropertyBag: {0}] ExecuteObject({1})", Name, propertyPath);
                try
                {
                    return propertyObjectManager.ExecuteObject(timeout);
                }
                catch (Exception exc)
                {
                    logConsole.Error(
                        string.Format(CultureInfo.InvariantCulture, "[PropertyBag {0}] Exception thrown when executing the object {1}", Name, propertyPath),
                                    exc);
                    throw new PropertyObjectInvocationException(this, propertyPath, exc);
                }
            }
        }

        /// <summary>
        /// Clears only managers that implement IPropertyObjectManagerCached; the info message is
        /// written only when at least one exists.
        /// </summary>
        public void ClearCache()
        {
            lock (syncObject)
            {
                var cachedValues = properties.Select(p => p.Value).OfType<IPropertyObjectManagerCached>();
                if (cachedValues.Count() > 0)
                {
                    logConsole.InfoFormat("[PropertyBag: {0}] Clearing cached property values", Name);
                    foreach (var cached in cachedValues)
                    {
                        cached.ClearCache();
                    }
                }
            }
        }

        public void ClearCache<TId>(TId propertyId)
        {
            ClearCache(PropertyPath.Create(propertyId));
        }
        /// <summary>
        /// Exact key only. An unknown key rethrows KeyNotFoundException, and a property that is not
        /// cached throws ArgumentException.
        /// </summary>
        public void ClearCache(PropertyPath propertyPath)
        {
            if (null == propertyPath)
            {
                throw new ArgumentNullException("propertyPath", "propertyPath must be provided");
            }

            lock (syncObject)
            {
                IPropertyObjectManagerCached cl;
                try
                {
                    cl = properties[propertyPath] as IPropertyObjectManagerCached;
                }
                catch (KeyNotFoundException)
                {
                    logConsole.ErrorFormat("[PropertyBag: {0}] ClearCache({1}) - key not found", Name, propertyPath);
                    throw;
                }
                if (cl != null)
                {
                    cl.ClearCache();
                }
                else
                {
                    throw new ArgumentException("Property, " + (string)propertyPath + ", not cached", "propertyPath");
                }
            }
        }

        /// <summary>
        /// Relays each manager's change to this bag's listeners.
        /// </summary>
        private void OnPropertyObjectManager_PropertyChanged(object sender, PropertyObjectChangedEventArgs e)
        {
            RaisePropertyBagPropertyChange(e);
        }

        /// <summary>
        /// Copying the delegate into a local first keeps the null check and the call on the same
        /// handler list, even if a subscriber leaves in between.
        /// </summary>
        private void RaisePropertyBagCollectionChange(PropertyCollectionChangedEventArgs e)
        {
            var handler = CollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Listeners get a new PropertyObjectChangedEventArgs made from the manager's, with this
        /// bag as sender.
        /// </summary>
        private void RaisePropertyBagPropertyChange(PropertyObjectChangedEventArgs e)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyObjectChangedEventArgs(e));
            }
        }

        public event EventHandler<PropertyCollectionChangedEventArgs> CollectionChanged;
        public event EventHandler<PropertyObjectChangedEventArgs> PropertyChanged;

        /// <summary>
        /// Unsubscribes and disposes every manager, then empties the map. Unlike Remove, it raises
        /// no CollectionChanged event.
        /// </summary>
        public void Clear()
        {
            lock (syncObject)
            {
                foreach (var propertyObjectManager in properties.Values)
                {
                    propertyObjectManager.PropertyChanged -= OnPropertyObjectManager_PropertyChanged;
                    propertyObjectManager.Dispose();
                }
                properties.Clear();
            }
        }

        /// <summary>
        /// disposing is true only when called from Dispose(); the finalizer call leaves the
        /// managers alone. In both cases the inventory entry for Reference is removed when present,
        /// and any exception from the inventory is swallowed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing )
            {
                lock (syncObject)
                {
                    Clear();
                }
            }

            log.DebugFormat("[PropertyBag: {0}] Removing the property bag", Name);
            
            try
            {
                // The inventory is keyed by the string form of Reference, matching the child-bag
                // entry that Initialize added.
                if (PropertyBagInventory.Instance.Contains((PropertyPath)Reference.ToString()))
                {
                    PropertyBagInventory.Instance.Remove(Reference.ToString());
                }
            }
            catch
            {
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so finalization is suppressed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns a new, empty collection for the caller to fill and pass to
        /// ValidateWriteCollection or SetWriteCollection.
        /// </summary>
        public WriteCollection.PropertyObjectCollection CreateWriteCollection()
        {
            return new WriteCollection.PropertyObjectCollection();
        }

        /// <summary>
        /// Validation only: the working sets built along the way are discarded and nothing is
        /// written.
        /// </summary>
        public bool ValidateWriteCollection(PropertyObjectCollection collection, ValidationResults validationResults)
        {
            PropertyObjectCollectionWorkingSetCollection workingsetCollection;
            return CreateWorkingSetAndValidateWriteCollection(collection, validationResults, ValueEncoding.Unknown, out workingsetCollection);
        }

        public bool ValidateWriteCollection(PropertyObjectCollection collection, ValidationResults validationResults, ValueEncoding valueEncoding)
        {
            PropertyObjectCollectionWorkingSetCollection workingsetCollection;
            return CreateWorkingSetAndValidateWriteCollection(collection, validationResults, valueEncoding, out workingsetCollection);
        }

        /// <summary>
        /// Validation step shared by every batch write. Under the lock the registered validators
        /// first see the whole collection; if any fails, no working sets are built and the out
        /// value is null. Otherwise working sets are built, which converts values and may add
        /// wrong-type results. Each peer set is then validated by its peer bag, and each local pair
        /// by its property's capability validator. Every result goes into the same
        /// ValidationResults, whose IsValid is returned.
        /// </summary>
        private bool CreateWorkingSetAndValidateWriteCollection(PropertyObjectCollection collection, ValidationResults validationResults, ValueEncoding valueEncoding, out PropertyObjectCollectionWorkingSetCollection workingsetCollection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            if (validationResults == null)
            {
                throw new ArgumentNullException("validationResults");
            }

            lock (syncObject)
            {
                foreach (var validator in validators)
                {
                    if (null != validator.Item2)
                    {
                        validator.Item2.DoValidate(collection, this, string.Empty, validationResults);
                    }
                }

                if (validationResults.IsValid)
                {
                    workingsetCollection = CreateWorkingSets(collection, validationResults, valueEncoding);
                    try
                    {
                        // The peer bags stay locked for the whole validation, and the finally
                        // releases them on every exit, the early false return included.
                        workingsetCollection.LockAllPeerBags();
                        foreach (var workset in workingsetCollection.Workingsets)
                        {
                            if (workset.UsesPeerBag)
                            {
                                var peerBag = workingsetCollection.PeerBags[workset.PeerBagRef];
                                var subCollection = peerBag.CreateWriteCollection();
                                // Each peer set is rebuilt as a plain write collection whose ids
                                // were already rewritten to the peer's own paths.
                                subCollection.AddRange(workset.Collection.Select(p => new PropertyObjectIdValuePair { Id = p.Pair.Id, Value = p.Pair.Value }));
                                if (!peerBag.ValidateWriteCollection(subCollection, validationResults))
                                {
                                    return false;
                                }
                            }
                            else 
                            {
                                foreach (var pair in workset.Collection)
                                {
                                    IPropertyObjectManager pom;
                                    // Per-value validation applies only to pairs that resolve to a
                                    // direct manager whose capability implements
                                    // ICapabilityValidator; the local path is passed as the key.
                                    if (properties.TryGetValue(pair.LocalBagId, out pom))
                                    {
                                        var validatable = pom.PropertyObjectInfo.Capability as ICapabilityValidator;
                                        if (null != validatable)
                                        {
                                            validatable.GetValidator(null).DoValidate(pair.Pair.Value, collection, (string)pair.LocalBagId, validationResults);
                                        }
                                    }
                                }
                            }
                            
                        }
                    }
                    finally
                    {
                        workingsetCollection.UnlockAllPeerBags();
                    }
                }
                else
                {
                    workingsetCollection = null;
                }
                return validationResults.IsValid;
            }
        }

        /// <summary>
        /// Builds the result reported when a value cannot be converted, keyed by the local path and
        /// naming the value and the encoding.
        /// </summary>
        private ValidationResult AddCreateValidationResult_WrongType(PropertyObjectCollectionWorkingPair working_pair, ValueEncoding valueEncoding)
        {
            return new ValidationResult(string.Format(CultureInfo.InvariantCulture, "Value of key {0} could not be converted to the expected type, Value: {1}, Encoding: {2}", working_pair.LocalBagId, working_pair.Pair.Value, valueEncoding), this, (string)working_pair.LocalBagId, null, new Microsoft.Practices.EnterpriseLibrary.Validation.Validators.ObjectValidator());
        }

#pragma warning disable 3016

        #region Nested type: PropertyObjectCollectionWorkingPair

        /// <summary>
        /// One entry of a write collection on its way through the working sets. Pair is a field,
        /// not a property, so its Value can be passed by ref during conversion.
        /// </summary>
        [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "*", Justification = "Risky to change manually")]
        private class PropertyObjectCollectionWorkingPair
        {
            public PropertyObjectIdValuePair Pair;
            public IPropertyObjectManager LocalManager { get; set; }
            public PropertyPath LocalBagId { get; set; }
        }

        #endregion

        #region Nested type: PropertyObjectCollectionWorkingSet

        /// <summary>
        /// A run of consecutive pairs bound for one target. The default constructor makes a set for
        /// this bag, whose PeerBagRef stays Guid.Empty; the other constructor makes a set for one
        /// peer bag, identified by its reference, with LocalBagId the local path through which that
        /// peer is reached.
        /// </summary>
        private class PropertyObjectCollectionWorkingSet
        {
            private bool usesPeerBag;
            private Guid peerBagRef;
            private PropertyPath localBagId;
            private List<PropertyObjectCollectionWorkingPair> collection = new List<PropertyObjectCollectionWorkingPair>();
            public PropertyObjectCollectionWorkingSet()
            {
                usesPeerBag = false;
            }

            public PropertyObjectCollectionWorkingSet(Guid peerBag_ref, PropertyPath localBagId)
            {
                usesPeerBag = true;
                PeerBagRef = peerBag_ref;
                this.localBagId = localBagId;
            }

            public List<PropertyObjectCollectionWorkingPair> Collection
            {
                get
                {
                    return collection;
                }
            }
            public void Add(PropertyObjectCollectionWorkingPair pair)
            {
                Collection.Add(pair);

            }
            public bool UsesPeerBag
            {
                get
                {
                    return usesPeerBag;
                }
            }

            public Guid PeerBagRef
            {
                get
                {
                    return peerBagRef;
                }
                set
                {
                    peerBagRef = value;
                }
            }

            public PropertyPath LocalBagId
            {
                get
                {
                    return localBagId;
                }
            }

            /// <summary>
            /// Set only by the asynchronous write; the synchronous write leaves it null.
            /// </summary>
            public Task<bool> SetCollectionOnPeerBagTask { get; set; }
        }


        #endregion

        #region Nested type: PropertyObjectCollectionWorkingSetCollection

        /// <summary>
        /// The working sets in order, plus one cached peer bag for each distinct peer reference,
        /// used to lock and address the peers.
        /// </summary>
        private class PropertyObjectCollectionWorkingSetCollection
        {
            private List<PropertyObjectCollectionWorkingSet> workingsets = new List<PropertyObjectCollectionWorkingSet>();
            private Dictionary<Guid, IPropertyBag> peerBags = new Dictionary<Guid, IPropertyBag>();

            /// <summary>
            /// For a peer set, the peer bag is resolved through this bag's GetPeerBag on the set's
            /// local path the first time its reference appears; later sets with the same reference
            /// reuse it.
            /// </summary>
            public void Add(PropertyBag bag, PropertyObjectCollectionWorkingSet workingset)
            {
                if (workingset.UsesPeerBag)
                {
                    if (!peerBags.ContainsKey(workingset.PeerBagRef))
                    {
                        var peerBag = bag.GetPeerBag(workingset.LocalBagId);
                        peerBags[workingset.PeerBagRef] = peerBag;
                    }
                }
                workingsets.Add(workingset);
            }

            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "For debugging")]
            public bool ContainsPeerbags
            {
                get { return peerBags.Count > 0; }
            }


            /// <summary>
            /// Enters each distinct peer bag's monitor on the calling thread, so UnlockAllPeerBags
            /// must run on that same thread.
            /// </summary>
            public void LockAllPeerBags()
            {
                foreach (var peerBag in peerBags.Values)
                {
                    System.Threading.Monitor.Enter(peerBag.SyncObject);
                }
            }

            /// <summary>
            /// Exceptions from Monitor.Exit, such as SynchronizationLockException for a lock the
            /// thread does not hold, are ignored so every bag is still attempted.
            /// </summary>
            public void UnlockAllPeerBags()
            {
                foreach (var peerBag in peerBags.Values)
                {
                    try
                    {
                        System.Threading.Monitor.Exit(peerBag.SyncObject);
                    } catch { }
                }
            }

            public List<PropertyObjectCollectionWorkingSet> Workingsets
            {
                get
                {
                    return workingsets;
                }
            }

            public Dictionary<Guid, IPropertyBag> PeerBags
            {
                get
                {
                    return peerBags;
                }
            }
            
        }

        #endregion
#pragma warning restore 3016
        
        /// <summary>
        /// Splits the collection, in order, into consecutive working sets, starting a new set
        /// whenever the target changes between this bag and a peer bag or between two peer bags.
        /// Pairs local A, local B, peer P1 x, peer P1 y, peer P2 z, local C give four sets: {A,B},
        /// {x,y} for P1, {z} for P2, and {C}. Values are converted to the managers' types here, and
        /// local pairs that fail conversion become validation results and are left out.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Unknown")]
        private PropertyObjectCollectionWorkingSetCollection CreateWorkingSets(PropertyObjectCollection collection, ValidationResults validationResults, ValueEncoding valueEncoding)
        {
            var workingsetCollection = new PropertyObjectCollectionWorkingSetCollection();
            PropertyObjectCollectionWorkingSet workingset = null;
            foreach (var pair in collection.Collection)
            {
                var working_pair = new PropertyObjectCollectionWorkingPair { Pair = pair };

                IPropertyObjectManager pom;
                // The id is a direct key, and its manager decides whether a peer bag is involved.
                // A peer-bag pair whose value does not convert keeps its original value and stays
                // in the batch; only local pairs are rejected.
                if (properties.TryGetValue(working_pair.Pair.Id, out pom))
                {
                    working_pair.LocalManager = pom;
                    var usePeerFolder = PropertyBagExtensions.IsHavingPeerBag(working_pair.LocalManager);
                    var pomPeerBagRef = usePeerFolder ? ((IPropertyObjectManagerWithPeerBag)working_pair.LocalManager).PeerBagReference : Guid.Empty;
                    working_pair.LocalBagId = working_pair.Pair.Id;
                    var v = working_pair.Pair.Value;
                    var converted = TryConvertValueToExpectedType(working_pair.LocalManager, ref v, valueEncoding);
                    if (converted)
                    {
                        working_pair.Pair.Value = v;
                    }                    

                    if (!usePeerFolder && !converted)
                    {
                        validationResults.AddResult(AddCreateValidationResult_WrongType(working_pair, valueEncoding));
                        continue;
                    }
                    
                    // An open peer set is closed when the next pair goes to another peer or to
                    // this bag.
                    if (workingset != null && workingset.UsesPeerBag)
                    {
                        if (usePeerFolder)
                        {
                            if (workingset.PeerBagRef != pomPeerBagRef)
                            {
                                workingsetCollection.Add(this, workingset);
                                workingset = new PropertyObjectCollectionWorkingSet(pomPeerBagRef, working_pair.LocalBagId);
                            }
                        }
                        else
                        {
                            workingsetCollection.Add(this, workingset);
                            workingset = new PropertyObjectCollectionWorkingSet();
                        }
                    }
                    else if (workingset == null || usePeerFolder)
                    {
                        if (workingset != null)
                        {
                            workingsetCollection.Add(this, workingset);
                        }
                        if (usePeerFolder)
                        {
                            workingset = new PropertyObjectCollectionWorkingSet(pomPeerBagRef, working_pair.LocalBagId);
                        }
                        else
                        {
                            workingset = new PropertyObjectCollectionWorkingSet();
                        }
                    }
                    workingset.Add(working_pair);
                }
                else
                {
                    // The id is not a direct key, so its root is tried. Pairs whose id and root
                    // are both unknown match neither branch and end up in no set, with no
                    // validation result.
                    working_pair.LocalBagId = (PropertyPath)working_pair.Pair.Id.RootPath;
                    if (properties.TryGetValue(working_pair.LocalBagId, out pom) && PropertyBagExtensions.IsAChildBag(pom))
                    {
                        // The id is rewritten to its child part, so the peer later receives paths
                        // relative to itself.
                        working_pair.Pair.Id = (PropertyPath)working_pair.Pair.Id.ChildPath;
                        var otherPeer = PropertyBagExtensions.GetPeerId(pom);
                        // A local set keeps PeerBagRef at Guid.Empty, so a peer pair that follows
                        // it opens a new set.
                        if (workingset == null || workingset.PeerBagRef != otherPeer)
                        {
                            if (null != workingset)
                            {
                                workingsetCollection.Add(this, workingset);
                            }
                            workingset = new PropertyObjectCollectionWorkingSet(otherPeer, working_pair.LocalBagId);
                        }
                        workingset.Add(working_pair);
                    }
                    else if (properties.TryGetValue(working_pair.LocalBagId, out pom))
                    {
                        working_pair.LocalManager = pom;

                        if (!TryConvertValueToExpectedType(working_pair.LocalManager, ref working_pair.Pair.Value, valueEncoding))
                        {
                            validationResults.AddResult(AddCreateValidationResult_WrongType(working_pair, valueEncoding));
                            continue;
                        }

                        // An open peer set is closed before the local pair is added.
                        if (workingset != null && workingset.UsesPeerBag)
                        {
                            workingsetCollection.Add(this, workingset);
                            workingset = new PropertyObjectCollectionWorkingSet();
                        }
                        if (workingset == null)
                        {
                            workingset = new PropertyObjectCollectionWorkingSet();
                        }

                        if (properties.TryGetValue(working_pair.LocalBagId, out pom))
                        {
                            working_pair.LocalManager = pom;
                        }

                        workingset.Add(working_pair);
                    }
                }
            }

            // The last open set is added to the collection only here.
            if (workingset != null)
            {
                workingsetCollection.Add(this, workingset);
            }
            return workingsetCollection;
        }

        /// <summary>
        /// Asynchronous batch write. A change reference is stamped when the collection has none,
        /// validation runs and builds the working sets, and the peer bags are locked. Each set is
        /// then either forwarded to its peer bag's SetWriteCollectionAsync or applied locally with
        /// SetValue and ValueEncoding.None. A validation failure or an exception gives a completed
        /// false task.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Ignore")]
        public Task<bool> SetWriteCollectionAsync(PropertyObjectCollection collection,
            ValidationResults validationResults, ValueEncoding valueEncoding=ValueEncoding.Unknown,CancellationToken ct = default(CancellationToken))
        {
            // create a reference if they did not set one
            var changeReference = collection.GetChangeReference();
            if (null == changeReference)
            {
                changeReference = collection.SetChangeReference(Guid.NewGuid(), null);
            }
            lock (syncObject)
            {
                PropertyObjectCollectionWorkingSetCollection workingsetCollection;
                try
                {
                    if (!CreateWorkingSetAndValidateWriteCollection(collection, validationResults, valueEncoding, out workingsetCollection))
                    {
                        return Task.FromResult(false);
                    }
                }
                catch (Exception ex)
                {
                    logConsole.Error(String.Format(CultureInfo.InvariantCulture, "[PropertyBag: {0}] Error Validating the write collection", Name), ex);
                    return Task.FromResult(false);
                }

                try
                {
                    
                    workingsetCollection.LockAllPeerBags();
                    foreach (var workset in workingsetCollection.Workingsets)
                    {
                        if (workset.UsesPeerBag)
                        {
                            var peerBag = workingsetCollection.PeerBags[workset.PeerBagRef];
                            var subCollection = peerBag.CreateWriteCollection();
                            subCollection.AddRange(workset.Collection.Select(p => new PropertyObjectIdValuePair { Id = p.Pair.Id, Value = p.Pair.Value }));
                            subCollection.SetChangeReference(changeReference);
                            // The peer write starts while the peer locks are held and may finish
                            // later. A peer that has already finished with false ends the batch at
                            // once, and the sets applied before it stay applied.
                            workset.SetCollectionOnPeerBagTask = peerBag.SetWriteCollectionAsync(subCollection, validationResults, ValueEncoding.Unknown, ct);
                            if (workset.SetCollectionOnPeerBagTask.IsCompleted && !workset.SetCollectionOnPeerBagTask.Result)
                            {
                                workingsetCollection.UnlockAllPeerBags();
                                return Task.FromResult(false);
                            }
                        }
                        else
                        {
                            // A failing local property is only logged, so the rest of the set and
                            // the batch go on, and the set still counts as succeeded.
                            foreach (var pair in workset.Collection)
                            {
                                try
                                {
                                    SetValue(pair.Pair.Id, pair.Pair.Value, ValueEncoding.None);
                                }
                                catch (Exception ex)
                                {
                                    logConsole.WarnFormat(CultureInfo.InvariantCulture, "[PropertyBag: {0}] SetWriteCollection - failed to set property '{1}' value: {2}.  {3}",
                                                   Name, pair.Pair.Id, pair.Pair.Value, ex.Message);
                                }
                            }
                            // Local sets get a completed true task, so the final wait treats them
                            // like peers.
                            workset.SetCollectionOnPeerBagTask = Task.FromResult(true);
                        }
                    }

                    // Gathers each set's result on a pool thread. A faulted peer task is logged,
                    // but reading its Result then throws, which faults this task and makes the
                    // continuation return false.
                    var allDone = Task.Run(() =>
                    {
                        var results = new List<bool>();
                        foreach (var set in workingsetCollection.Workingsets.Where(x=>x.SetCollectionOnPeerBagTask!=null))
                        {
                            try
                            {
                                set.SetCollectionOnPeerBagTask.Wait();
                            }
                            catch (Exception exception)
                            {
                                logConsole.WarnFormat(CultureInfo.InvariantCulture , "[PropertyBag: {0}:{1}] Faulted peer bag {2}. ex: {3}", set.LocalBagId, set.PeerBagRef, set.LocalBagId, exception);
                            }
                            results.Add(set.SetCollectionOnPeerBagTask.Result);
                        }
                        return results;
                    }, ct);

                    // The peer locks are released here, as soon as the wait task is scheduled and
                    // not when the peer writes finish; they belong to this thread and could not be
                    // released from the pool thread.
                    workingsetCollection.UnlockAllPeerBags();

                    // Succeeds only when every set reported true, and only then raises
                    // WriteCollectionApplied under the collection's value id with the change
                    // reference. Since ct is passed here too, a cancelled token can leave the
                    // returned task cancelled instead of returning false.
                    return allDone.ContinueWith(r =>
                    {
                        switch (r.Status)
                        {
                            case TaskStatus.RanToCompletion:
                                var succeeded = r.Result.All(b => b);
                                if (succeeded)
                                {
                                    RaisePropertyBagPropertyChange(new PropertyObjectChangedEventArgs((PropertyPath)PropertyObjectCollection.Value_id, PropertyObjectChangeType.WriteCollectionApplied, changeReference));
                                }
                                return succeeded;
                            case TaskStatus.Faulted:
                            default:
                                return false;
                        }
                    }, ct);
                }
                catch (Exception ex)
                {
                    logConsole.Warn(String.Format(CultureInfo.InvariantCulture, "[PropertyBag: {0}] SetWriteCollection - Exception caught", Name), ex);
                    workingsetCollection.UnlockAllPeerBags();
                    return Task.FromResult(false);
                }
            }
        }

        /// <summary>
        /// Synchronous counterpart of the asynchronous write. Peer sets are written in turn with
        /// the peer's SetWriteCollection, and local pairs with SetValue and ValueEncoding.None;
        /// failures of single local pairs are only logged. WriteCollectionApplied is raised after
        /// the locks are released.
        /// </summary>
        public bool SetWriteCollection(PropertyObjectCollection collection,
            ValidationResults validationResults, ValueEncoding valueEncoding = ValueEncoding.Unknown)
        {
            // create a reference if they did not set one
            var changeReference = collection.GetChangeReference();
            if (null == changeReference)
            {
                changeReference = collection.SetChangeReference(Guid.NewGuid(), null);
            }
            lock (syncObject)
            {
                PropertyObjectCollectionWorkingSetCollection workingsetCollection;
                try
                {
                    if (!CreateWorkingSetAndValidateWriteCollection(collection, validationResults, valueEncoding, out workingsetCollection))
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    logConsole.Error(String.Format(CultureInfo.InvariantCulture, "[PropertyBag: {0}] Error Validating the write collection", Name), ex);
                    return false;
                }

                try
                {
                    workingsetCollection.LockAllPeerBags();
                    foreach (var workset in workingsetCollection.Workingsets)
                    {
                        if (workset.UsesPeerBag)
                        {
                            var peerBag = workingsetCollection.PeerBags[workset.PeerBagRef];
                            var subCollection = peerBag.CreateWriteCollection();
                            subCollection.AddRange(workset.Collection.Select(p => new PropertyObjectIdValuePair { Id = p.Pair.Id, Value = p.Pair.Value }));
                            // The peer's sub-collection carries this batch's change reference.
                            subCollection.SetChangeReference(changeReference);
                            if (!peerBag.SetWriteCollection(subCollection, validationResults, ValueEncoding.Unknown))
                            {
                                // Sets applied earlier in the batch stay applied, and the peer
                                // locks are released on this return path.
                                workingsetCollection.UnlockAllPeerBags();
                                return false;
                            }
                        }
                        else
                        {
                            foreach (var pair in workset.Collection)
                            {
                                try
                                {
                                    SetValue(pair.Pair.Id, pair.Pair.Value, ValueEncoding.None);
                                }
                                catch (Exception ex)
                                {
                                    logConsole.WarnFormat(CultureInfo.InvariantCulture, "[PropertyBag: {0}] SetWriteCollection - failed to set property '{1}' value: {2}.  {3}",
                                                   Name, pair.Pair.Id, pair.Pair.Value, ex.Message);
                                }
                            }
                        }
                    }
                    
                    workingsetCollection.UnlockAllPeerBags();
                    RaisePropertyBagPropertyChange(new PropertyObjectChangedEventArgs((PropertyPath)PropertyObjectCollection.Value_id, PropertyObjectChangeType.WriteCollectionApplied, changeReference));
                    return true;
                }
                catch (Exception ex)
                {
                    logConsole.Warn(String.Format(CultureInfo.InvariantCulture, "[PropertyBag: {0}] SetWriteCollection - Exception caught", Name), ex);
                    workingsetCollection.UnlockAllPeerBags();
                    return false;
                }
            }
        }

        public Task<bool> SetWriteCollectionAsync(PropertyObjectCollection collection, ValidationResults validationResults, string description, Guid changeReference, CancellationToken ct = default(CancellationToken))
        {
            return SetWriteCollectionAsync(collection, validationResults, description, changeReference, ValueEncoding.Unknown, ct);
        }
        /// <summary>
        /// Null arguments throw, and a cancelled token throws OperationCanceledException, before
        /// the change reference and description are stamped on the collection.
        /// </summary>
        public Task<bool> SetWriteCollectionAsync(PropertyObjectCollection collection, ValidationResults validationResults, string description, Guid changeReference, ValueEncoding valueEncoding,CancellationToken ct = default(CancellationToken))
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            if (validationResults == null)
            {
                throw new ArgumentNullException("validationResults");
            }
            ct.ThrowIfCancellationRequested();
            
            collection.SetChangeReference(changeReference, description);

            return SetWriteCollectionAsync(collection, validationResults, valueEncoding, ct);
        }

        /// <summary>
        /// Takes no lock; validators run in the order added during each validation.
        /// </summary>
        public void AddValidator(string name, Validator validator)
        {
            validators.Add(new Tuple<string, Validator>(name, validator));
        }
        /// <summary>
        /// Direct keys only; descendants of child bags are not found.
        /// </summary>
        public bool Contains(PropertyPath propertyPath)
        {
            lock (syncObject)
            {
                return properties.Keys.Contains(propertyPath);
            }
        }

        /// <summary>
        /// Direct key only; an unknown path throws KeyNotFoundException from the dictionary
        /// indexer.
        /// </summary>
        public bool IsPropertyWritable(PropertyPath propertyPath)
        {
            lock (syncObject)
            {
                return properties[propertyPath].IsWritable();
            }
        }
        public bool IsPropertyReadable(PropertyPath propertyPath)
        {
            lock (syncObject)
            {
                return properties[propertyPath].IsReadable();
            }
        }
        public bool IsPropertyAChildBag(PropertyPath propertyPath)
        {
            lock (syncObject)
            {
                return properties[propertyPath].IsAChildBag();
            }
        }

        /// <summary>
        /// Exposes the lock so a bag forwarding a batch write can hold it through LockAllPeerBags.
        /// </summary>
        public object SyncObject
        {
            get { return syncObject;  }
        }

        public IPropertyObjectManager GetObjectManager<TId>(TId propertyId) 
        {
            if (null == propertyId)
            {
                throw new ArgumentNullException("propertyId", "propertyId must be provided");
            }

            // Goes through the explicit interface member, which holds the lookup and its logging.
            return ((PropertyObjectManagers.IPropertyObjectManagerCollection)this).GetObjectManager(PropertyPath.Create(propertyId));
        }

        /// <summary>
        /// Explicit implementation for direct keys only; an unknown key is logged and rethrown.
        /// </summary>
        IPropertyObjectManager PropertyObjectManagers.IPropertyObjectManagerCollection.GetObjectManager(PropertyPath propertyPath) 
        {
            if (null == propertyPath)
            {
                throw new ArgumentNullException("propertyPath", "propertyPath must be provided");
            }

            try
            {
                lock (syncObject)
                {
                    log.DebugFormat("[PropertyBag: {0}] GetObjectManager({1}) ObjectDataType {2}", Name, propertyPath, properties[propertyPath].PropertyObjectInfo.ObjectDataType);

                    return properties[propertyPath];
                }

            }
            catch (KeyNotFoundException)
            {
                logConsole.ErrorFormat("[PropertyBag: {0}] GetObjectManager({1}) - key not found", Name, propertyPath);
                throw;
            }
        }

        /// <summary>
        /// Two bags are equal when their references match, whatever their contents; a null other is
        /// unequal.
        /// </summary>
        public bool Equals(IPropertyBag other)
        {
            if (other == null)
                return false;
            return Reference.Equals(other.Reference);
        }
        public override bool Equals(object obj)
        {
            var bag = obj as IPropertyBag;
            if (bag == null) return false;
            return Equals(bag);
        }
        public override int GetHashCode()
        {
            return Reference.GetHashCode();
        }

        /// <summary>
        /// The default timeout is a null TimeSpan?.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Unknown")]
        public bool ExecuteObject<TId>(TId propertyId, TimeSpan? timeout = new TimeSpan?())
        {
            return ExecuteObject(PropertyPath.Create(propertyId), timeout);
        }
    }
}

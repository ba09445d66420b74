/*
 * Mirrors a remote property bag, reached through a WCF duplex channel, as a local dictionary of
 * per-path managers that cache each property's info and last known value. The dictionary is filled
 * when a channel is first obtained and is rebuilt in place whenever the channel provider hands
 * back a different channel object. Reads are served from the cache where possible, and Dynamic or
 * not-yet-fetched values are requested over the channel; writes are always sent straight to the
 * remote side as JSON. The remote side pushes JSON event batches into PropertyBagEvent, which
 * updates the dictionary on a background task and then raises CollectionChanged and
 * PropertyChanged. syncObject guards the dictionary, and channel calls and event raising happen
 * outside it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Logging;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.PropertyObjectManagers;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;
using log4net;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Newtonsoft.Json;


namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF
{
    /// <summary>
    /// UseSynchronizationContext = false lets callbacks run on WCF threads rather than a captured
    /// UI context; Reentrant lets a callback arrive while this client is itself inside an outgoing
    /// call on the same channel.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Reentrant)]
    public sealed class PropertyBagWCFClient : IPropertyBag, IPropertyBagCallbackContractWCF, IPropertyObjectManagerCollection
    {
        /// <summary>
        /// Guards the properties dictionary and the validator loop; it is handed out through
        /// SyncObject so callers can hold the same lock across several calls.
        /// </summary>
        private readonly object syncObject = new object();

        /// <summary>
        /// The channel last passed to Initialize; the Channel getter compares it by reference to
        /// detect that the provider now returns a different channel.
        /// </summary>
        private object currentChannel;
        /// <summary>
        /// Invoked on every Channel access and once in the constructor, so it is expected to return
        /// the same object until the connection changes.
        /// </summary>
        private readonly Func<IPropertyBagContractWCF> channelProvider;

        /// <summary>
        /// One manager per path, holding that property's PropertyObjectInfo and its cached
        /// PropertyObject, which may be null until fetched.
        /// </summary>
        private readonly Dictionary<PropertyPath, PropertyObjectManagerClient> properties =
            new Dictionary<PropertyPath, PropertyObjectManagerClient>();

        /// <summary>
        /// Name and validator pairs, run in insertion order by ValidateWriteCollection; the names
        /// are not read there.
        /// </summary>
        private readonly List<Tuple<string, Validator>> validators = new List<Tuple<string, Validator>>();

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public PropertyBagWCFClient(Func<IPropertyBagContractWCF> channelProvider)
        {
            this.channelProvider = channelProvider;

            // The remote side is contacted during construction, so channel or JSON failures
            // propagate out of the constructor.
            Initialize(this.channelProvider.Invoke());
        }

        private void Initialize(IPropertyBagContractWCF channel)
        {
            try
            {
                currentChannel = channel;

                Name = channel.ToString();
                // A new Reference is made on each Initialize, so switching to a new channel also
                // changes what Equals and GetHashCode report for this bag.
                Reference = Guid.NewGuid(); // Client-Side Reference

                // Each reported object goes through OnPropertyAdded; paths already present after a
                // reconnect get a fresh manager and keep their cached value, and paths the new
                // channel does not report are not removed.
                foreach (PropertyObjectInfo information in JsonHelper.FromJsonString<PropertyObjectInfo[]>(channel.GetAvailableObjects(false)))
                {
                    OnPropertyAdded(information);
                }
            }
            catch (JsonSerializationException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Every remote call in this class goes through here, so any call can trigger a full reload
        /// of the object list if the provider has switched channels.
        /// </summary>
        public IPropertyBagContractWCF Channel
        {
            get
            {
                IPropertyBagContractWCF channel = channelProvider.Invoke();
                
                if (!ReferenceEquals(channel, currentChannel))
                {
                    Initialize(channel);
                }
                return channel;
            }
        }

        #region IPropertyBag Members

        public Guid Reference { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Builds the manager before taking the lock, so an unknown storage type throws
        /// ArgumentException without touching the dictionary.
        /// </summary>
        private void OnPropertyAdded(PropertyObjectInfo info)
        {
            PropertyObjectManagerClient manager = null;
            switch (info.RetrivalType)
            {
                case PropertyObjectStorageType.Static:
                case PropertyObjectStorageType.Dynamic:
                case PropertyObjectStorageType.Cached:
                case PropertyObjectStorageType.Supplemental:
                case PropertyObjectStorageType.Notifiable:
                    manager = new PropertyObjectManagerClient(this, info);
                    break;
                default:
                    throw new ArgumentException(
                        string.Format(CultureInfo.InvariantCulture, "The property added is of unknown type ({0})",
                                      info.RetrivalType));
            }

            // For a path already present, the manager just built is discarded and
            // OnPropertyChanged, called after the lock is released, replaces the existing one
            // while carrying its value over.
            bool attemptPropertyChange = false;
            lock (syncObject)
            {
                if (!properties.ContainsKey(info.FullPath))
                {
                    properties.Add(info.FullPath, manager);
                }
                else
                {
                    attemptPropertyChange = true;
                }
            }

            if (attemptPropertyChange)
            {
                OnPropertyChanged(info);
            }
        }

        /// <summary>
        /// Removing a path that is not present does nothing.
        /// </summary>
        private void OnPropertyRemoved(PropertyObjectInfo info)
        {
            lock (syncObject)
            {
                properties.Remove(info.FullPath);
            }
        }

        /// <summary>
        /// Handles a pushed value; an unknown path throws KeyNotFoundException, which ends
        /// processing of the rest of that event batch.
        /// </summary>
        private void OnPropertyValueChanged(PropertyObject newValue)
        {
            PropertyObjectManagerClient manager;
            lock (syncObject) manager = properties[newValue.FullPath];
            // The manager is read under the lock but updated outside it; true asks for
            // notification, unlike the false used in GetValue.
            manager.SetPropertyObject(newValue, true);
        }

        /// <summary>
        /// Swaps a path's manager for one built from the new info while keeping the cached value.
        /// Trace: the old value is read, the path is removed so OnPropertyAdded sees it as new and
        /// inserts a fresh manager, then the old value is put back with notification. A path that
        /// is not present throws KeyNotFoundException at the first lookup.
        /// </summary>
        private void OnPropertyChanged(PropertyObjectInfo info)
        {
            string id = info.FullPath;
            PropertyObject value;

            // Captured before removal because the fresh manager starts without the previous value.
            lock (syncObject) value = properties[id].PropertyObject;

            OnPropertyRemoved(info);
            OnPropertyAdded(info);

            // Reapply the value
            PropertyObjectManagerClient manager;
            lock (syncObject) manager = properties[id];
            manager.SetPropertyObject(value, true);
        }

        #region Validation Members

        /// <summary>
        /// Appended without the lock; duplicates are kept and null validators are skipped later
        /// during validation.
        /// </summary>
        public void AddValidator(string name, Validator validator)
        {
            validators.Add(new Tuple<string, Validator>(name, validator));
        }

        #endregion

        #endregion

        #region Event Notification

        /// <summary>
        /// Runs the CollectionChanged handlers inside LoggingHelpers.WrappedAction with
        /// rethrowException set; it is called from the background task in PropertyBagEvent, not
        /// from the caller's thread.
        /// </summary>
        private void OnPropertyBagCollectionChanged(PropertyCollectionChangedEventArgs e)
        {
            LoggingHelpers.WrappedAction(() =>
            {
                if (CollectionChanged != null)
                {
                    CollectionChanged(this, e);
                }
            }, rethrowException: true);
        }

        /// <summary>
        /// Same wrapping as for CollectionChanged, for the per-property notifications raised from
        /// PropertyBagEvent.
        /// </summary>
        private void OnPropertyBagPropertyChanged(PropertyObjectChangedEventArgs e)
        {
            LoggingHelpers.WrappedAction(() =>
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, e);
                }
            }, rethrowException: true);
        }

        #endregion

        #region IPropertyBag Members

        public object SyncObject
        {
            get
            {
                return syncObject;
            }
        }

        #region Property Information Methods

        /// <summary>
        /// Builds a new PropertyObjectInfo from eight fields of each manager's info, so the
        /// returned array does not hand out the managers' own info instances.
        /// </summary>
        public PropertyObjectInfo[] GetAvailableObjects()
        {
            lock (syncObject)
            {
                return
                    properties.Values.Select(manager => new {manager, info = manager.PropertyObjectInfo})
                        .Select(a => new PropertyObjectInfo(a.info.FullPath,
                                                            a.info.DisplayName,
                                                            a.info.ObjectDataType,
                                                            a.info.Units,
                                                            a.info.AccessType,
                                                            a.info.RetrivalType,
                                                            a.info.FormatString,
                                                            a.info.Capability))
                        .ToArray();
            }
        }

        /// <summary>
        /// Returns the same entries as GetAvailableObjects, but as the managers' own
        /// PropertyObjectInfo instances.
        /// </summary>
        public PropertyObjectInfo[] GetAvailableObjectsAndDescendants()
        {
            lock (syncObject)
            {
                return properties.Values.Select(p => p.PropertyObjectInfo).ToArray();
            }
        }

        public PropertyObjectInfo FindObjectInformation(string query)
        {
            if (query == null)
            {
                throw new ArgumentNullException("query", @"query must be provided");
            }

            // Leading slashes and dots are trimmed and the rest is used as an unanchored,
            // case-insensitive regex, so "/Sensor.Temp" becomes "Sensor.Temp", where the dot
            // matches any character and the pattern also matches inside longer paths. An invalid
            // pattern throws ArgumentException.
            var search = new Regex(query.TrimStart('/', '.'), RegexOptions.IgnoreCase);
            // SingleOrDefault returns null for no match and throws InvalidOperationException when
            // two or more paths match.
            return GetAvailableObjectsAndDescendants().Where(p => search.IsMatch(p.FullPath)).SingleOrDefault();
        }
        #endregion

        #region Event Members

        public event EventHandler<PropertyCollectionChangedEventArgs> CollectionChanged;
        public event EventHandler<PropertyObjectChangedEventArgs> PropertyChanged;

        #endregion

        #region Property:Object Retrieval Methods (Single value)

        #region Read all objects (or all readable objects) at the specified location

        /// <summary>
        /// Keeps only objects whose ChangeReference is strictly greater than the one given; null
        /// paths mean every readable property, as in GetObjects.
        /// </summary>
        public PropertyObject[] GetChangedObjects(PropertyPath[] propertyPaths, long changeReference)
        {
            return GetObjects(propertyPaths).Where(o => o.ChangeReference > changeReference).ToArray();
        }

        #endregion

        /// <summary>
        /// Reads only the local cache and never calls the channel, so the result is null for a
        /// property whose value has not been fetched yet.
        /// </summary>
        public PropertyObject GetObject(PropertyPath propertyPath)
        {
            if ((PropertyPath)null == propertyPath)
            {
                throw new ArgumentNullException("propertyPath", @"propertyPath must be provided");
            }

            // No need to go get a value that is already available locally
            // Once processed the value will become available locally
            try
            {
                lock (syncObject)
                {
                    // The debug argument indexes the dictionary before the return does, so an
                    // unknown path throws here even when debug logging is off, and is rethrown
                    // below with the path in the message.
                    log.DebugFormat("PropertyBag: GetObject({0}) ObjectDataType {1}", propertyPath, properties[propertyPath].PropertyObjectInfo.ObjectDataType);
                    return properties[propertyPath].PropertyObject;
                }
            }
            catch (KeyNotFoundException)
            {
                log.ErrorFormat("PropertyBag: GetObject(...) - property not found: {0}", propertyPath);
                throw new KeyNotFoundException(string.Format(CultureInfo.InvariantCulture,
                                                              "Property not found: {0}",
                                                              propertyPath));
            }
        }

        /// <summary>
        /// Uses the same regex matching and single-match rule as FindObjectInformation, then reads
        /// the local cache through GetObject.
        /// </summary>
        public PropertyObject FindObject(string query)
        {
            if (query == null)
            {
                throw new ArgumentNullException("query", @"query must be provided");
            }

            var match = FindObjectInformation(query);
            return match != null ? GetObject(match.FullPath) : null;
        }
        #endregion

        #region Property:Object Retrieval Methods (Multiple values)

        /// <summary>
        /// Null propertyPaths means every readable property. Unknown paths are dropped silently and
        /// duplicates collapse because of Intersect. Only values that are uncached or Dynamic are
        /// fetched, and the results come back remote-fetched first, then cached, not in request
        /// order.
        /// </summary>
        public PropertyObject[] GetObjects(PropertyPath[] propertyPaths)
        {
            // Checked first so the joined path list is only built when it will be logged.
            if (log.IsDebugEnabled && propertyPaths != null)
            {
                log.DebugFormat("PropertyBag.GetObjects({0})", string.Join(",", propertyPaths.Select(p => p.ToString())));
            }

            PropertyPath[] allReadable;
            PropertyPath[] nonCachedReadable;
            string[] nonCached;

            lock (syncObject)
            {
                if (propertyPaths == null)
                {
                    propertyPaths =
                        properties.Values.Where(property => property.PropertyObjectInfo.IsReadable())
                            .Select(property => property.PropertyObjectInfo.FullPath).ToArray();
                }

                // Example: a request for A (Static, cached), B (Dynamic) and C (unknown) gives
                // allReadable [A, B], nonCachedReadable [B], one remote request for "B", and the
                // result [B fetched, A cached].
                allReadable =
                    propertyPaths.Intersect(properties.Keys)
                        .Where(id => properties[id].PropertyObjectInfo.IsReadable())
                        .ToArray();

                nonCachedReadable = allReadable
                            .Where(p => MustRetrievePropertyFromRemote(properties[p]))
                            .Select(p => properties[p].PropertyObjectInfo.FullPath)
                            .ToArray();
            }

            nonCached = nonCachedReadable.Select(p => p.ToString()).ToArray();

            try
            {
                // The channel call runs outside the lock and is made even when nothing needs
                // fetching. Fetched objects are returned but not stored in their managers.
                PropertyObject[] retrived = JsonHelper.FromJsonString<PropertyObject[]>(Channel.GetObjectsByIds(nonCached));

                // Taken again because the cached values are read from the dictionary, which may
                // have changed since the first lock was released.
                lock (syncObject)
                    return retrived.Concat(allReadable.Except(nonCachedReadable)
                                                        .Select(o => properties[o].PropertyObject))
                                    .ToArray();
            }
            catch (KeyNotFoundException)
            {
                // A KeyNotFoundException from the lookups is rethrown listing every requested
                // path; when null was passed, that is the full readable list built above.
                log.ErrorFormat("PropertyBag.GetObjects(...) - One or more properties not found: {0}",
                                string.Join(", ", propertyPaths.Select(p => p.ToString())));
                throw new KeyNotFoundException(string.Format(CultureInfo.InvariantCulture,
                                                              "One or more properties not found: {0}",
                                                              string.Join(", ", propertyPaths.Select(p => p.ToString()))));
            }
        }

        /// <summary>
        /// Collects the readable paths matching the regex, orders them by root id, and returns each
        /// one's locally cached object, which can be null.
        /// </summary>
        public PropertyObject[] FindObjects(string query)
        {
            if (query == null)
            {
                throw new ArgumentNullException("query", @"query must be provided");
            }

            var search = new Regex(query.TrimStart('/', '.'), RegexOptions.IgnoreCase);
            PropertyPath[] queries;
            lock (syncObject)
            {
                // Matches are grouped and ordered by root id, and each matched path is then
                // looked up itself.
                queries = GetAvailableObjectsAndDescendants()
                            .Where(property_id => search.IsMatch(property_id.FullPath) && PropertyBagExtensions.IsReadable(property_id))
                            .Select(property_id => new
                            {
                                property_id,
                                path = property_id.FullPath
                            })
                            .Select(a => new
                            {
                                a.property_id,
                                a.path,
                                object_id = a.path.GetRootId<string>()
                            })
                            .GroupBy(property => property.object_id)
                            .OrderBy(group_properties => group_properties.Key)
                            .SelectMany(properties_group => properties_group,
                                        (properties_group, p) => p.path)
                            .ToArray();
            }
            // Runs after the lock is released, so a path removed in the meantime makes GetObject
            // throw KeyNotFoundException.
            return queries.Select(id => GetObject(id)).ToArray();
        }

        #endregion

        #region Property:Object/Value Retrieval Methods

        /// <summary>
        /// Any exception, whether an unknown path, a remote failure or a failed conversion, turns
        /// into false with default(T).
        /// </summary>
        public bool TryGetValue<T>(PropertyPath propertyPath, out T value)
        {
            try
            {
                value = GetValue<T>(propertyPath);
                return true;
            }
            catch (Exception)
            {
                value = default(T);
                return false;
            }
        }

        /// <summary>
        /// Static, Cached and Notifiable values are fetched once and then served from the cache;
        /// Dynamic values are fetched on every call and never cached. Any other storage type,
        /// Supplemental included, throws InvalidOperationException.
        /// </summary>
        public T GetValue<T>(PropertyPath propertyPath)
        {
            if ((PropertyPath)null == propertyPath)
            {
                throw new ArgumentNullException("propertyPath", @"propertyPath must be provided");
            }

            PropertyObjectManagerClient manager;
            lock (syncObject)
            {
                try
                {
                    // Only the lookup is locked; the fetch and the manager update below run
                    // outside the lock.
                    manager = properties[propertyPath];
                }
                catch (KeyNotFoundException)
                {
                    log.ErrorFormat("PropertyBag: GetValue<T>(...) - Property not found: {0}", propertyPath);
                    throw new KeyNotFoundException(string.Format(CultureInfo.InvariantCulture,
                                                                 "Property not found: {0}",
                                                                 propertyPath));
                }
            }

            switch (manager.PropertyObjectInfo.RetrivalType)
            {
                case PropertyObjectStorageType.Static:
                case PropertyObjectStorageType.Cached:
                case PropertyObjectStorageType.Notifiable:
                    if (manager.PropertyObject == null)
                    {
                        PropertyObject propertyObject = JsonHelper.FromJsonString<PropertyObject>(Channel.GetObject(propertyPath));

                        // Don't notify, client already has a response to its request
                        manager.SetPropertyObject(propertyObject, false);
                    }
                    return manager.PropertyObject.GetValue<T>();

                case PropertyObjectStorageType.Dynamic:
                    // The fetched object is converted and dropped, so the manager's cached
                    // PropertyObject stays as it was.
                    return JsonHelper.FromJsonString<PropertyObject>(Channel.GetObject(propertyPath)).GetValue<T>();
                    
                default:
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Retrieving the value of {0} is not allowed - unknown retrival type", manager.PropertyObjectInfo.RetrivalType));
            }
        }

        public T GetValue<TId, T>(PropertyPath rootPath, TId propertyId)
        {
            // The enum constraint is enforced at run time because the generic signature does not
            // restrict TId.
            if (!typeof(TId).IsEnum)
            {
                throw new InvalidOperationException("Generic type argument is not a System.Enum");
            }
            // The value is read at the path built from rootPath with propertyId appended as a
            // child.
            var path = new PropertyPath(rootPath);
            path.AppendChild(propertyId);
            return GetValue<T>(path);
        }

        public object GetRawValue(PropertyPath propertyPath)
        {
            // Local cache only; a property whose value was never fetched has a null
            // PropertyObject, so reading Value fails.
            return GetObject(propertyPath).Value;
        }

        #endregion

        #region Property:Object/Value Set Methods

        /// <summary>
        /// Sent directly to the remote side; null is sent as an empty string and anything else as
        /// JSON. The local cache is not changed here, only by later pushed events or reads.
        /// </summary>
        public void SetValue<T>(PropertyPath propertyPath, T value)
        {
            Channel.SetObject(propertyPath,
                                                  value == null
                                                      ? string.Empty
                                                      : JsonHelper.ToJson(value));
        }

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

        /// <summary>
        /// A string marked as Json is passed through unchanged as already-encoded JSON; any other
        /// value, including a string with another encoding, is serialized, so such a string arrives
        /// as a JSON string literal.
        /// </summary>
        public void SetValue<T>(PropertyPath propertyPath, T value, ValueEncoding valueEncoding)
        {
            string valueString = value as string;
            if (valueString != null && valueEncoding == ValueEncoding.Json)
            {
                Channel.SetObject(propertyPath, valueString);
            }
            else
            {

                Channel.SetObject(propertyPath,
                                                      value == null
                                                          ? string.Empty
                                                          : JsonHelper.ToJson(value));
            }
        }

        #endregion

        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Unknown")]
        public bool ExecuteObject(PropertyPath propertyPath, TimeSpan? timeout = null)
        {
            // Notes: We can not currently support an execution request with timeout here
            //  As the callback thread may be blocked, thus no method invocations can occur
            //
            return Channel.ExecuteObject(propertyPath);
        }

        #region Property:Set Methods

        /// <summary>
        /// Returns an empty collection that is not tied to this bag until it is passed to a set
        /// method.
        /// </summary>
        public PropertyObjectCollection CreateWriteCollection()
        {
            return new PropertyObjectCollection();
        }

        /// <summary>
        /// Runs every non-null validator in the order added, each adding to the same
        /// validationResults, while holding syncObject; validators receive this bag and can call
        /// back into it on the same thread. Entries already in validationResults also count, so a
        /// result that is invalid beforehand makes this return false.
        /// </summary>
        public bool ValidateWriteCollection(PropertyObjectCollection collection, ValidationResults validationResults)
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
                    if (validator.Item2 != null)
                    {
                        validator.Item2.DoValidate(collection,
                                                   this,
                                                   string.Empty,
                                                   validationResults);
                    }
                }

                if (validationResults.IsValid)
                {
                    //Special case we support all strings - so we are valid (derived BuiltIn validator's do not suppor this)
                    if (collection.Collection.All(c => c.Id.GetType() == typeof(string)))
                    {
                        return true;
                    }
                }

                return validationResults.IsValid;
            }
        }

        /// <summary>
        /// valueEncoding is not used; validation is the same as in the two-argument overload.
        /// </summary>
        public bool ValidateWriteCollection(PropertyObjectCollection collection, ValidationResults validationResults, ValueEncoding valueEncoding)
        {
            return ValidateWriteCollection(collection, validationResults);
        }

        /// <summary>
        /// valueEncoding and ct are not used. Validates, gives the collection a new change
        /// reference if it has none, and sends it as JSON. On success the returned task is the
        /// awaiter's task for that reference rather than the send result.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Ignore")]
        public Task<bool> SetWriteCollectionAsync(PropertyObjectCollection collection, ValidationResults validationResults, ValueEncoding valueEncoding = ValueEncoding.None, CancellationToken ct = default(CancellationToken))
        {
            if (!ValidateWriteCollection(collection, validationResults))
            {
                return Task.FromResult(false);
            }

            CollectionChangeReference changeReference = collection.GetChangeReference();
            if (changeReference == null)
            {
                changeReference = collection.SetChangeReference(Guid.NewGuid(), null);
            }

            // Created with the change reference before the send, so it exists by the time any
            // resulting callback for that reference can arrive.
            var awaiter = new WriteCollectionChangedAwaiter(this, changeReference.Reference); // see the dispose method on error...

            if (!Channel.SetWriteCollection(JsonHelper.ToJson(collection)))
            {
                // A rejected send gets the awaiter disposed at once and returns a completed false
                // instead of a task that would stay pending.
                awaiter.Dispose();
                return Task.FromResult(false);
            }

            // On success the awaiter is disposed when its task finishes, whatever the outcome.
            awaiter.TheTask.ContinueWith(_ => awaiter.Dispose());

            return awaiter.TheTask;
        }

        /// <summary>
        /// Returns the remote side's acceptance of the send and does not wait for the collection to
        /// be applied; valueEncoding is not used.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Ignore")]
        public bool SetWriteCollection(PropertyObjectCollection collection, ValidationResults validationResults, ValueEncoding valueEncoding = ValueEncoding.None)
        {
            if (!ValidateWriteCollection(collection, validationResults))
            {
                return false;
            }

            if (collection.GetChangeReference() == null)
            {
                collection.SetChangeReference(Guid.NewGuid(), null);
            }

            return Channel.SetWriteCollection(JsonHelper.ToJson(collection));
        }

        /// <summary>
        /// The given reference and description always overwrite any reference already on the
        /// collection; ct is not passed to the awaiter.
        /// </summary>
        public Task<bool> SetWriteCollectionAsync(PropertyObjectCollection collection, ValidationResults validationResults, string description, Guid changeReference, CancellationToken ct = default(CancellationToken))
        {
            if (!ValidateWriteCollection(collection, validationResults))
            {
                return Task.FromResult(false);
            }

            collection.SetChangeReference(changeReference, description);

            var awaiter = new WriteCollectionChangedAwaiter(this, changeReference); // see the dispose method on error...

            if (!Channel.SetWriteCollection(JsonHelper.ToJson(collection)))
            {
                awaiter.Dispose();
                return Task.FromResult(false);
            }

            awaiter.TheTask.ContinueWith(_ => awaiter.Dispose());

            return awaiter.TheTask;
        }

        /// <summary>
        /// valueEncoding is dropped and the call is forwarded unchanged.
        /// </summary>
        public Task<bool> SetWriteCollectionAsync(PropertyObjectCollection collection, ValidationResults validationResults, string description, Guid changeReference, ValueEncoding valueEncoding, CancellationToken ct = default(CancellationToken))
        {
            return SetWriteCollectionAsync(collection, validationResults, description, changeReference, ct);
        }

        #endregion

        /// <summary>
        /// The only path query here that returns false for an unknown path; the two Is methods
        /// below throw KeyNotFoundException instead.
        /// </summary>
        public bool Contains(PropertyPath propertyPath)
        {
            lock (syncObject)
            {
                return properties.Keys.Contains(propertyPath);
            }
        }

        #region Property:Utility Methods

        public bool IsPropertyWritable(PropertyPath propertyPath)
        {
            lock (syncObject)
            {
                return properties[propertyPath].PropertyObjectInfo.IsWritable();
            }
        }

        public bool IsPropertyReadable(PropertyPath propertyPath)
        {
            lock (syncObject)
            {
                return properties[propertyPath].PropertyObjectInfo.IsReadable();
            }
        }

        /// <summary>
        /// Calls ClearCache on every manager; the managers themselves stay in the dictionary.
        /// </summary>
        public void ClearCache()
        {
            lock (syncObject)
            {
                foreach (PropertyObjectManagerClient manager in properties.Values)
                {
                    manager.ClearCache();
                }
            }
        }

        public void ClearCache(PropertyPath propertyPath)
        {
            lock (syncObject)
            {
                properties[propertyPath].ClearCache();
            }
        }

        /// <summary>
        /// Removes every manager, so path lookups throw until PropertyAdded events arrive or a
        /// channel switch repopulates the dictionary.
        /// </summary>
        public void Clear()
        {
            lock (syncObject)
            {
                properties.Clear();
            }
        }

        /// <summary>
        /// Reads the dictionary without taking syncObject; an unknown path throws
        /// KeyNotFoundException.
        /// </summary>
        public IPropertyObjectManager GetObjectManager(PropertyPath propertyPath)
        {
            return properties[propertyPath];
        }

        #endregion
        #endregion

        /// <summary>
        /// Example: a Static property with a cached value returns false; the same property with no
        /// value yet, or any Dynamic property, returns true.
        /// </summary>
        private static bool MustRetrievePropertyFromRemote(PropertyObjectManagerClient pmc)
        {
            return (pmc.PropertyObject == null || pmc.PropertyObjectInfo.RetrivalType == PropertyObjectStorageType.Dynamic);
        }

        #region IDisposable Methods
        public void Dispose()
        {
            // No disposable resources held
        }
        #endregion

        #region IEquatable Methods

        /// <summary>
        /// Equality rests only on Reference, so two bags are equal only when they report the same
        /// Reference.
        /// </summary>
        public bool Equals(IPropertyBag other)
        {
            if (other == null)
            {
                return false;
            }
            return Reference.Equals(other.Reference);
        }

        public override bool Equals(object obj)
        {
            var casted = obj as IPropertyBag;
            if (casted == null)
            {
                return false;
            }
            return Equals(casted);
        }

        /// <summary>
        /// Kept consistent with Equals; it changes whenever Initialize assigns a new Reference.
        /// </summary>
        public override int GetHashCode()
        {
            return Reference.GetHashCode();
        }
        #endregion

        #region IPropertyBagCallbackContractWCF Members
        /// <summary>
        /// Called by the remote side with a JSON array of events. Blank input, unparsable input and
        /// a null array are logged or ignored without an exception reaching the caller. The work
        /// then moves to a task so the callback thread is released at once, and nothing here orders
        /// one batch's task against another's.
        /// </summary>
        public void PropertyBagEvent(string newEvents)
        {
            if (string.IsNullOrWhiteSpace(newEvents))
            {
                return;
            }

            PropertyBagEventArgsBase[] newEventsSerialized;

            try
            {
                newEventsSerialized = JsonHelper.FromJsonString<PropertyBagEventArgsBase[]>(newEvents);
            }
            catch (JsonSerializationException ex)
            {
                log.Error("JsonSerializationException parsing received message...", ex);
                log.Error("Message received was: " + newEvents);
                return;
            }
            catch (Exception ex)
            {
                log.Error("Unhandled exception parsing received message...", ex);
                log.Error("Message received was: " + newEvents);
                return;
            }

            if (newEventsSerialized == null)
            {
                return;
            }

            Task.Factory.StartNew(() =>
            {
                // Collection changes are gathered and raised once as a single CollectionChanged
                // after the whole batch has updated the dictionary, while property changes are
                // raised one by one as they are handled.
                var collectionChangedEvents = new List<PropertyChangedEventArgs>();

                foreach (PropertyBagEventArgsBase newEvent in newEventsSerialized)
                {
                    // Notify other clients that propertybag has changed
                    var propertyCollectionChanged = newEvent as PropertyChangedEventArgs;
                    if (propertyCollectionChanged != null)
                    {
                        collectionChangedEvents.Add(propertyCollectionChanged);

                        switch (propertyCollectionChanged.ChangeType)
                        {
                            case PropertyCollectionChangeType.PropertyAdded:
                                // State is expected to be a PropertyObjectInfo; if it is not, null
                                // reaches OnPropertyAdded, whose first access to it fails.
                                var information = newEvent.State as PropertyObjectInfo;
                                OnPropertyAdded(information);
                                break;
                            case PropertyCollectionChangeType.PropertyRemoved:
                                var informationToRemove = newEvent.State as PropertyObjectInfo;
                                OnPropertyRemoved(informationToRemove);
                                break;
                        }
                    }

                    // Notify other clients that a property has changed
                    var propertyObjectChanged = newEvent as PropertyObjectChangedEventArgs;
                    if (propertyObjectChanged != null)
                    {
                        switch (propertyObjectChanged.ChangeType)
                        {
                            case PropertyObjectChangeType.PropertyValueChanged:
                                var value = newEvent.State as PropertyObject;
                                // When State is not already a PropertyObject it is treated as the
                                // raw value and wrapped with the event's path, the next change
                                // reference from PropertyObjectManager and the local time.
                                if (value == null)
                                {
                                    value = new PropertyObject(newEvent.FullPath, newEvent.State, PropertyObjectManager.NextRef(), DateTime.Now);
                                }

                                OnPropertyValueChanged(value);
                                // Raised only after the cache has been updated, so handlers that
                                // read the value see the new one.
                                OnPropertyBagPropertyChanged(new PropertyObjectChangedEventArgs(propertyObjectChanged));
                                break;
                            case PropertyObjectChangeType.PropertyInfoChanged:
                                var informationChanged = newEvent.State as PropertyObjectInfo;
                                OnPropertyChanged(informationChanged);
                                OnPropertyBagPropertyChanged(new PropertyObjectChangedEventArgs(propertyObjectChanged));
                                break;
                            // Forwarded with no change to local state; it is the only one of these
                            // three kinds that touches no manager.
                            case PropertyObjectChangeType.WriteCollectionApplied:
                                OnPropertyBagPropertyChanged(new PropertyObjectChangedEventArgs(propertyObjectChanged));
                                break;
                        }
                    }
                }
                if (collectionChangedEvents.Count > 0)
                {
                    OnPropertyBagCollectionChanged(new PropertyCollectionChangedEventArgs(collectionChangedEvents));
                }
            });
        }
        #endregion

        /// <summary>
        /// Builds the path from propertyId alone via PropertyPath.Create, then writes as the
        /// path-based SetValue does.
        /// </summary>
        public void SetValue<TId, T>(TId propertyId, T value)
        {
            SetValue(PropertyPath.Create(propertyId), value);
        }

        /// <summary>
        /// The timeout is forwarded but, as in the path-based overload, not sent to the remote
        /// side.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Unknown")]
        public bool ExecuteObject<TId>(TId propertyId, TimeSpan? timeout = null)
        {
            return ExecuteObject(PropertyPath.Create(propertyId), timeout);
        }

        public T GetValue<TId, T>(TId propertyId)
        {
            return GetValue<T>(PropertyPath.Create(propertyId));
        }

        public PropertyObject GetObject<TId>(TId propertyId)
        {
            return GetObject(PropertyPath.Create(propertyId));
        }
    }
}

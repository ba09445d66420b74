/*
 * Implements the property bag interface for the JSON web client on top of state kept in the other
 * half of the class: a dictionary of per-path managers guarded by syncObject, the request channel
 * mainChannel, and the access token sent with each server call. Reads go through GetObject and
 * GetObjects. These serve values cached in the managers where the retrieval type allows, and
 * otherwise ask the server. Writes go to the channel either one value at a time or as a write
 * collection. A write collection is first run through the registered validators, and the
 * asynchronous variants return the task of an awaiter keyed on the collection's change reference.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.JSON
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.ServiceModel.Channels;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using Saturn.PropertyBag;
    using Saturn.PropertyBag.WriteCollection;

    public partial class PropertyBagWebClientJSON
    {
        #region IPropertyBag events and methods

        /// <summary>
        /// Raised on the thread running MainLoop, once for each event batch that contains add or
        /// remove changes.
        /// </summary>
        public event EventHandler<PropertyCollectionChangedEventArgs> CollectionChanged;

        /// <summary>
        /// Raised on the MainLoop thread for each value change, info change or applied write
        /// collection that the server reports.
        /// </summary>
        public event EventHandler<PropertyObjectChangedEventArgs> PropertyChanged;

        /// <summary>
        /// Identity rests on the Reference Guid, which each instance draws fresh in its
        /// constructor, so this client equals another bag only when that bag reports the same
        /// Reference.
        /// </summary>
        public bool Equals(IPropertyBag other)
        {
            if (other == null)
            {
                return false;
            }

            return this.Reference.Equals(other.Reference);
        }

        public void Clear()
        {
            lock (this.syncObject)
            {
                // Empties only the local dictionary and sends nothing to the server; entries come
                // back only through later PropertyAdded or PropertyInfoChanged events handled by
                // the main loop.
                this.properties.Clear();
            }
        }

        public void ClearCache()
        {
            lock (this.syncObject)
            {
                // Drops the stored value in every manager, so the next GetObject on a Static,
                // Cached or Notifiable path fetches it again from the server.
                foreach (PropertyObjectManagerClient p in this.properties.Values)
                {
                    p.ClearCache();
                }
            }
        }

        public void ClearCache(PropertyPath propertyPath)
        {
            lock (this.syncObject)
            {
                // Throws KeyNotFoundException when the path is not registered.
                this.properties[propertyPath].ClearCache();
            }
        }

        public bool Contains(PropertyPath propertyPath)
        {
            lock (this.syncObject)
            {
                // Answers from the local dictionary, which reflects the server's list only as far
                // as the main loop has processed events.
                return this.properties.Keys.Contains(propertyPath);
            }
        }

        public PropertyObjectCollection CreateWriteCollection()
        {
            return new PropertyObjectCollection();
        }

        public bool ExecuteObject(PropertyPath propertyPath, TimeSpan? timeout)
        {
            // The server executes the object and its answer is returned as is.
            return this.mainChannel.ExecuteObject(this.accessTokenId, propertyPath);
        }
        [SuppressMessage(
            "Microsoft.Design",
            "CA1026:DefaultParametersShouldNotBeUsed",
            Justification = "Unknown")]
        public bool ExecuteObject<TId>(TId propertyId, TimeSpan? timeout = null)
        {
            return this.ExecuteObject(PropertyPath.Create<TId>(propertyId), timeout);
        }

        /// <summary>
        /// Finds the first object matching the query
        /// </summary>
        /// <param name="query">A regex that is match against all object ids in the propertybag</param>
        /// <returns>The first property object</returns>
        public PropertyObject FindObject(string query)
        {
            if (query == null)
            {
                throw new ArgumentNullException("query", "query must be provided");
            }

            // The single match is resolved through GetObject, so its value follows that path's
            // retrieval type; null comes back when no path matches.
            PropertyObjectInfo info = this.FindObjectInformation(query);
            if (info != null)
            {
                return this.GetObject(info.FullPath);
            }

            return null;
        }

        /// <summary>
        /// Gets the property information (not value) about the first object matching the query.
        /// </summary>
        /// <param name="query">A regex that is match against all object ids in the propertybag</param>
        /// <returns>The first property object information</returns>
        /// <exception cref="InvalidOperationException">If the regex matches more than one object</exception>
        public PropertyObjectInfo FindObjectInformation(string query)
        {
            if (query == null)
            {
                throw new ArgumentNullException("query", "query must be provided");
            }

            // The query is normalised by PropertyBag.ProcessQueryString and matched
            // case-insensitively against every registered full path. SingleOrDefault returns null
            // when nothing matches and throws InvalidOperationException when two or more paths
            // match. A pattern shared by several objects therefore fails instead of picking one.
            query = PropertyBag.ProcessQueryString(query);
            Regex r = new Regex(query, RegexOptions.IgnoreCase);

            return this.GetAvailableObjectsAndDescendants()
                .Where(p => r.IsMatch(p.FullPath))
                .SingleOrDefault();
        }

        public PropertyObject[] FindObjects(string query)
        {
            if (query == null)
            {
                throw new ArgumentNullException("query", "query must be provided");
            }

            // This query is not passed through ProcessQueryString; only leading '/' and '.'
            // characters are trimmed, so "/a.b" becomes the pattern "a.b".
            Regex r = new Regex(query.TrimStart('/', '.'), RegexOptions.IgnoreCase);

            // Each match is fetched with its own GetObject call, so every Dynamic match costs one
            // server request; when nothing matches the result is an empty array.
            return this.GetAvailableObjectsAndDescendants()
                .Where(property_id => r.IsMatch(property_id.FullPath))
                .Select(property_id => property_id.FullPath)
                .Select(fp => this.GetObject(fp))
                .ToArray();
        }

        /// <summary>
        /// Return the included information for each object in the property bag.
        /// </summary>
        /// <remarks>Does not return property object values</remarks>
        /// <returns>An array containing the information for all objects in the propertybag</returns>
        public PropertyObjectInfo[] GetAvailableObjects()
        {
            lock (this.syncObject)
            {
                // Builds a new PropertyObjectInfo from each manager's info by copying its eight
                // fields. This happens inside the lock, so the dictionary cannot change while it
                // is read.
                return this.properties.Values
                    .Select(manager => new { manager, info = manager.PropertyObjectInfo })
                    .Select(a => new PropertyObjectInfo(
                        a.info.FullPath,
                        a.info.DisplayName,
                        a.info.ObjectDataType,
                        a.info.Units,
                        a.info.AccessType,
                        a.info.RetrivalType,
                        a.info.FormatString,
                        a.info.Capability)).ToArray();
            }
        }

        public PropertyObjectInfo[] GetAvailableObjectsAndDescendants()
        {
            lock (this.syncObject)
            {
                // Returns the managers' own info objects rather than new ones; ToArray runs inside
                // the lock so the snapshot is taken before the dictionary can change.
                return this.properties.Values
                    .Select(p => p.PropertyObjectInfo).ToArray();
            }
        }

        public PropertyObject[] GetChangedObjects(PropertyPath[] propertyPaths, long changeReference)
        {
            // Keeps only objects whose ChangeReference is strictly greater than the given one:
            // with changeReference 5 and objects at 4, 5 and 9, only the one at 9 is returned.
            // Unknown and unreadable paths have already been dropped by GetObjects.
            return this.GetObjects(propertyPaths).Where(o => o.ChangeReference > changeReference).ToArray();
        }

        public PropertyObject GetObject(PropertyPath propertyPath)
        {
            if (null == propertyPath)
            {
                throw new ArgumentNullException("propertyPath", "propertyId must be provided");
            }

            PropertyObjectManagerClient objectManager;
            // Only the dictionary lookup holds the lock; the server call further down runs outside
            // it, so a slow request does not block other users of syncObject.
            lock (this.syncObject)
            {
                try
                {
                    objectManager = this.properties[propertyPath];
                }
                catch (KeyNotFoundException)
                {
                    // Both loggers record the missing key before the original exception is
                    // rethrown to the caller.
                    log.ErrorFormat("PropertyBag: GetObject({0}) - key not found", propertyPath);
                    logConsole.ErrorFormat("PropertyBag: GetObject({0}) - key not found", propertyPath);
                    throw;
                }
            }

            // Static, Cached and Notifiable values are fetched once and stored in the manager.
            // Later calls return that stored object until ClearCache or an event replaces it.
            // Dynamic values are fetched on every call. Any other retrieval type, including
            // ComputedDynamnic, which OnPropertyAdded does accept, ends in
            // InvalidOperationException.
            switch (objectManager.PropertyObjectInfo.RetrivalType)
            {
                case PropertyObjectStorageType.Static:
                case PropertyObjectStorageType.Cached:
                case PropertyObjectStorageType.Notifiable:
                    if (objectManager.PropertyObject == null)
                    {
                        PropertyObject newValue = this.mainChannel.GetObject(this.accessTokenId, propertyPath);
                        objectManager.SetPropertyObject(newValue, false);
                    }

                    return objectManager.PropertyObject;

                case PropertyObjectStorageType.Dynamic:
                    return this.mainChannel.GetObject(this.accessTokenId, propertyPath);

                default:
                    throw new InvalidOperationException(
                        string.Format(
                            System.Globalization.CultureInfo.InvariantCulture,
                            "Retrieving the value of {0} is not allowed - unknown retrival type",
                            objectManager.PropertyObjectInfo.RetrivalType));
            }
        }

        public PropertyObject GetObject<TId>(TId propertyId)
        {
            // PropertyPath.Create turns the id into a path, after which the rules of
            // GetObject(PropertyPath) apply.
            return this.GetObject(PropertyPath.Create<TId>(propertyId));
        }

        public PropertyObject[] GetObjects(PropertyPath[] propertyPaths)
        {
            if (log.IsDebugEnabled)
            {
                log.DebugFormat(
                    "PropertyBag.GetObjects({0})", 
                    propertyPaths == null ? "All Objects" : string.Join(",", propertyPaths.Select(p => p.ToString())));
            }

            PropertyObject[] dynamicPropertyValues;
            IEnumerable<PropertyPath> allPaths;

            PropertyObject[] existingValues;
            PropertyPath[] dynamicPropertyPaths;

            lock (this.syncObject)
            {
                // A null array means every registered path. Otherwise Intersect drops unregistered
                // paths and duplicate entries, so asking for A, A and an unknown X leaves just A.
                if (propertyPaths == null)
                {
                    allPaths = this.properties.Values.Select(v => v.PropertyObjectInfo.FullPath).ToArray();
                }
                else
                {
                    allPaths = propertyPaths.Intersect(this.properties.Keys);
                }

                // Paths whose info is not readable are skipped silently rather than causing an
                // error.
                IEnumerable<PropertyPath> readablePropertyPaths = allPaths.Where(id => this.properties[id].PropertyObjectInfo.IsReadable());

                // A readable path goes to the server when its manager holds no value yet or its
                // type is Dynamic; every other readable path is answered from the manager's stored
                // PropertyObject.
                dynamicPropertyPaths = readablePropertyPaths.Where(p => (this.properties[p].PropertyObject == null)
                    || (this.properties[p].PropertyObjectInfo.RetrivalType == PropertyObjectStorageType.Dynamic))
                    .Select(p => this.properties[p].PropertyObjectInfo.FullPath).ToArray();

                existingValues = readablePropertyPaths
                    .Except(dynamicPropertyPaths)
                    .Select(o => this.properties[o].PropertyObject).ToArray();
            }

            try
            {
                // The server is called outside the lock with the chosen paths joined by commas.
                // Its results come first in the returned array, followed by the stored values, so
                // the order does not follow propertyPaths. Values fetched here are not stored back
                // into the managers.
                dynamicPropertyValues =
                    this.mainChannel.GetObjectsByIds(
                        this.accessTokenId, 
                        string.Join<PropertyPath>(",", dynamicPropertyPaths)).Concat(existingValues).ToArray();
            }
            catch (KeyNotFoundException)
            {
                log.ErrorFormat(
                    "PropertyBag.GetObjects({0}) - One or more keys not found",
                    string.Join(",", allPaths.Select(p => p.ToString())));
                logConsole.ErrorFormat(
                    "PropertyBag.GetObjects({0}) - One or more keys not found",
                    string.Join(",", allPaths.Select(p => p.ToString())));
                throw;
            }

            return dynamicPropertyValues;
        }

        public object GetRawValue(PropertyPath propertyPath)
        {
            return this.GetObject(propertyPath).Value;
        }

        public T GetValue<T>(PropertyPath propertyPath)
        {
            if (null == propertyPath)
            {
                throw new ArgumentNullException("propertyPath", "propertyPath must be provided");
            }

            // Conversion to T is done by PropertyObject.GetValue on whatever GetObject returns, so
            // the retrieval type rules of GetObject apply here too.
            return this.GetObject(propertyPath).GetValue<T>();
        }

        public T GetValue<TId, T>(TId propertyId)
        {
            return this.GetValue<T>(PropertyPath.Create<TId>(propertyId));
        }

        public T GetValue<TId, T>(PropertyPath rootPath, TId propertyId)
        {
            // The rooted overloads accept only enum ids. The id is appended to a new PropertyPath
            // built from rootPath, not to rootPath itself.
            if (!typeof(TId).IsEnum)
            {
                throw new InvalidOperationException("Generic type argument is not a System.Enum");
            }

            PropertyPath assetDataPath = new PropertyPath(rootPath);
            assetDataPath.AppendChild<TId>(propertyId);
            return this.GetValue<T>(assetDataPath);
        }

        public bool IsPropertyReadable(PropertyPath propertyPath)
        {
            lock (this.syncObject)
            {
                // An unregistered path throws KeyNotFoundException rather than returning false.
                return this.properties[propertyPath].PropertyObjectInfo.IsReadable();
            }
        }

        public bool IsPropertyWritable(PropertyPath propertyPath)
        {
            lock (this.syncObject)
            {
                return this.properties[propertyPath].PropertyObjectInfo.IsWritable();
            }
        }

        public string Name
        {
            get;
            private set;
        }

        public Guid Reference
        {
            get;
            private set;
        }

        public void SetValue<T>(PropertyPath propertyPath, T value)
        {
            // The value goes straight to the server. The local stored value changes only when the
            // server's value-changed event comes back through the main loop, or through
            // ClearCache.
            this.mainChannel.SetObject(this.accessTokenId, propertyPath, value);
        }

        public void SetValue<TId, T>(PropertyPath rootPath, TId propertyId, T value)
        {
            if (!typeof(TId).IsEnum)
            {
                throw new InvalidOperationException("Generic type argument is not a System.Enum");
            }

            PropertyPath assetDataPath = new PropertyPath(rootPath);
            assetDataPath.AppendChild<TId>(propertyId);
            this.SetValue<T>(assetDataPath, value);
        }

        public void SetValue<T>(PropertyPath propertyPath, T value, ValueEncoding valueEncoding)
        {
            if (valueEncoding == ValueEncoding.Json)
            {
                // For Json encoding the value is wrapped in a WCF Message with MessageVersion.None
                // and no action, and that message is sent instead of the raw value.
                Message jsonMessage = Message.CreateMessage(MessageVersion.None, null, value);
                this.mainChannel.SetObject(this.accessTokenId, propertyPath, jsonMessage);
            }
            else
            {
                this.mainChannel.SetObject(this.accessTokenId, propertyPath, value);
            }
        }

        public void SetValue<TId, T>(TId propertyId, T value)
        {
            this.SetValue<T>(PropertyPath.Create<TId>(propertyId), value);
        }

        [SuppressMessage(
            "Microsoft.Design",
            "CA1026:DefaultParametersShouldNotBeUsed",
            Justification = "ignore")]
        public Task<bool> SetWriteCollectionAsync(
            PropertyObjectCollection collection,
            ValidationResults validationResults,
            ValueEncoding valueEncoding = ValueEncoding.None,
            CancellationToken ct = default(CancellationToken))
        {
            // A validation failure completes at once with false, and the reasons are left in
            // validationResults.
            if (!this.ValidateWriteCollection(collection, validationResults))
            {
                return Task.FromResult(false);
            }

            CollectionChangeReference reference = collection.GetChangeReference();

            // A collection without a change reference gets a fresh Guid and no description, so the
            // awaiter below always has a reference to wait on.
            if (reference == null)
            {
                reference = collection.SetChangeReference(Guid.NewGuid(), null);
            }

            // The awaiter exists before the collection is sent. It is disposed straight away when
            // the server refuses the write, or by the continuation once its task finishes.
            WriteCollectionChangedAwaiter awaiter = new WriteCollectionChangedAwaiter(this, reference.Reference);

            if (!this.mainChannel.SetWriteCollection(this.accessTokenId, collection))
            {
                awaiter.Dispose();
                return Task.FromResult(false);
            }

            awaiter.TheTask.ContinueWith(_ => awaiter.Dispose());
            return awaiter.TheTask;
        }

        [SuppressMessage(
            "Microsoft.Design",
            "CA1026:DefaultParametersShouldNotBeUsed",
            Justification = "Ignore")]
        public bool SetWriteCollection(
            PropertyObjectCollection collection,
            ValidationResults validationResults,
            ValueEncoding valueEncoding = ValueEncoding.None)
        {
            if (!this.ValidateWriteCollection(collection, validationResults))
            {
                return false;
            }

            // Prepares the collection as the async overload does, but returns only the server's
            // accept flag; nothing waits for the change to be applied.
            if (collection.GetChangeReference() == null)
            {
                collection.SetChangeReference(Guid.NewGuid(), null);
            }

            return this.mainChannel.SetWriteCollection(this.accessTokenId, collection);
        }

        public Task<bool> SetWriteCollectionAsync(
            PropertyObjectCollection collection, 
            ValidationResults validationResults, 
            string description, 
            Guid changeReference,
            CancellationToken ct = default(CancellationToken))
        {
            if (!this.ValidateWriteCollection(collection, validationResults))
            {
                return Task.FromResult(false);
            }

            // Any reference already on the collection is replaced by the caller's Guid and
            // description, and the awaiter waits on that Guid.
            collection.SetChangeReference(changeReference, description);

            WriteCollectionChangedAwaiter awaiter = new WriteCollectionChangedAwaiter(this, changeReference);

            if (!this.mainChannel.SetWriteCollection(this.accessTokenId, collection))
            {
                awaiter.Dispose();
                return Task.FromResult(false);
            }

            awaiter.TheTask.ContinueWith(_ => awaiter.Dispose());
            return awaiter.TheTask;
        }

        public Task<bool> SetWriteCollectionAsync(
            PropertyObjectCollection collection, 
            ValidationResults validationResults, 
            string description, 
            Guid changeReference, 
            ValueEncoding valueEncoding, 
            CancellationToken ct = default(CancellationToken))
        {
            return this.SetWriteCollectionAsync(collection, validationResults, description, changeReference, ct);
        }

        public object SyncObject
        {
            get
            {
                // Exposes the same lock that guards the managers dictionary, so a caller can hold
                // it across several calls.
                return this.syncObject;
            }
        }

        public bool TryGetValue<T>(PropertyPath propertyPath, out T value)
        {
            // Every exception, whether from an unknown path, a failed server call or a failed
            // conversion, becomes false with value set to default(T).
            try
            {
                value = this.GetValue<T>(propertyPath);
                return true;
            }
            catch (Exception)
            {
                value = default(T);
                return false;
            }
        }

        public bool ValidateWriteCollection(
            PropertyObjectCollection collection,
            ValidationResults validationResults)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            if (validationResults == null)
            {
                throw new ArgumentNullException("validationResults");
            }

            // Each validator with a non-null Validator adds its findings to the caller's
            // validationResults. Because that object is shared, results already in it before the
            // call also make IsValid false.
            lock (this.syncObject)
            {
                foreach (Tuple<string, Validator> validationData in this.validators)
                {
                    if (validationData.Item2 != null)
                    {
                        validationData.Item2.DoValidate(collection, this, string.Empty, validationResults);
                    }
                }

                if (validationResults.IsValid)
                {
                    if (collection.Collection.All(c => c.Id.GetType() == typeof(string)))
                    {
                        return true;
                    }
                }

                return validationResults.IsValid;
            }
        }

        public bool ValidateWriteCollection(
            PropertyObjectCollection collection,
            ValidationResults validationResults,
            ValueEncoding valueEncoding)
        {
            return this.ValidateWriteCollection(collection, validationResults);
        }

        #endregion

        #region IPropertyObjectCollection Methods

        public IPropertyObjectManager GetObjectManager(PropertyPath propertyPath)
        {
            // Hands out the manager object itself without taking syncObject, and throws
            // KeyNotFoundException for an unknown path.
            return this.properties[propertyPath];
        }

        #endregion
    }
}

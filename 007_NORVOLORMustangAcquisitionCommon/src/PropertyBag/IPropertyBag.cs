/*
 * Declares a property bag, a named store with a Guid reference that holds property objects
 * addressed by PropertyPath or by an enum id. It offers typed reads and writes, executable
 * objects, cache control and change events. A write can go directly through SetValue, or as a
 * batch: CreateWriteCollection gives a collection to fill, ValidateWriteCollection can check it,
 * and SetWriteCollection or its async forms apply it, each taking a ValidationResults.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;

    public interface IPropertyBag : IDisposable, IEquatable<IPropertyBag>
    {
        /// <summary>
        /// CollectionChanged concerns the set of properties in the bag, and PropertyChanged
        /// concerns individual objects.
        /// </summary>
        event EventHandler<PropertyCollectionChangedEventArgs> CollectionChanged;

        event EventHandler<PropertyObjectChangedEventArgs> PropertyChanged;

        PropertyObjectInfo[] GetAvailableObjectsAndDescendants();

        PropertyObjectInfo[] GetAvailableObjects();

        PropertyObjectInfo FindObjectInformation(string query);

        PropertyObject FindObject(string query);

        PropertyObject[] FindObjects(string query);

        void Clear();

        void ClearCache();

        object SyncObject { get; }

        Guid Reference { get; }

        string Name { get; }

        void ClearCache(PropertyPath propertyPath);

        PropertyObject[] GetChangedObjects(PropertyPath[] propertyPaths, long changeReference);

        PropertyObject GetObject(PropertyPath propertyPath);

        /// <summary>
        /// The generic TId overloads take an enum id such as OemSynchronizationPropertyId in place
        /// of a full PropertyPath, and the rootPath overloads also take the path the id sits under.
        /// </summary>
        PropertyObject GetObject<TId>(TId propertyId);

        PropertyObject[] GetObjects(PropertyPath[] propertyPaths);

        T GetValue<T>(PropertyPath propertyPath);

        T GetValue<TId, T>(TId propertyId);

        T GetValue<TId, T>(PropertyPath rootPath, TId propertyId);

        /// <summary>
        /// Follows the Try pattern: it returns a bool and hands the value back through the out
        /// parameter.
        /// </summary>
        bool TryGetValue<T>(PropertyPath propertyPath, out T value);

        object GetRawValue(PropertyPath propertyPath);

        void SetValue<T>(PropertyPath propertyPath, T value);

        void SetValue<TId, T>(TId propertyId, T value);

        void SetValue<TId, T>(PropertyPath rootPath, TId propertyId, T value);

        /// <summary>
        /// The ValueEncoding says how the value is supplied; elsewhere in this interface Unknown is
        /// the default when a caller passes none.
        /// </summary>
        void SetValue<T>(PropertyPath propertyPath, T value, ValueEncoding valueEncoding);

        /// <summary>
        /// The timeout is nullable and defaults to null, so callers may omit it.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Unknown")]
        bool ExecuteObject(PropertyPath propertyPath, TimeSpan? timeout = null);

        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Unknown")]
        bool ExecuteObject<TId>(TId propertyId, TimeSpan? timeout = null);

        PropertyObjectCollection CreateWriteCollection();

        bool ValidateWriteCollection(PropertyObjectCollection collection, ValidationResults validationResults);

        bool ValidateWriteCollection(PropertyObjectCollection collection, ValidationResults validationResults, ValueEncoding valueEncoding);

        /// <summary>
        /// valueEncoding defaults to ValueEncoding.Unknown and ct to an empty token, so the
        /// shortest call passes only the collection and the results.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "ignore")]
        Task<bool> SetWriteCollectionAsync(PropertyObjectCollection collection, ValidationResults validationResults, ValueEncoding valueEncoding = ValueEncoding.Unknown, CancellationToken ct = default(CancellationToken));

        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Ignore")]
        bool SetWriteCollection(PropertyObjectCollection collection, ValidationResults validationResults, ValueEncoding valueEncoding = ValueEncoding.Unknown);

        /// <summary>
        /// These overloads also take a description and a Guid change reference along with the
        /// batch.
        /// </summary>
        Task<bool> SetWriteCollectionAsync(PropertyObjectCollection collection, ValidationResults validationResults, string description, Guid changeReference, CancellationToken ct = default(CancellationToken));

        Task<bool> SetWriteCollectionAsync(PropertyObjectCollection collection, ValidationResults validationResults, string description, Guid changeReference, ValueEncoding valueEncoding, CancellationToken ct = default(CancellationToken));

        /// <summary>
        /// Contains and the readable and writable checks let callers test a path before they call
        /// GetValue or SetValue.
        /// </summary>
        bool Contains(PropertyPath propertyPath);

        bool IsPropertyWritable(PropertyPath propertyPath);

        bool IsPropertyReadable(PropertyPath propertyPath);
    }
}

/*
 * Declares a manager for a single property object: it describes the object, gets and sets its
 * value, executes it, converts raw or JSON input and raises change events. A cached variant adds
 * cache clearing. A separate interface exposes a peer bag and its Guid reference.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;

    public interface IPropertyObjectManager : IDisposable
    {
        PropertyObjectInfo PropertyObjectInfo { get; }

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Unknown")]
        PropertyObject GetObject();

        /// <summary>
        /// The ValueEncoding lets one call accept either a plain value or JSON text.
        /// </summary>
        void SetObject(object value, ValueEncoding valueEncoding);

        bool ExecuteObject(TimeSpan? timeout);

        object ConvertFromObject(object value);

        object ConvertFromJSON(string value);

        void SetCapability(ICapability capability);

        event EventHandler<PropertyObjectChangedEventArgs> PropertyChanged;
    }

    /// <summary>
    /// Defines the interface implemented by property object managers
    /// that have cached storage of their property's values.
    /// </summary>
    public interface IPropertyObjectManagerCached : IPropertyObjectManager
    {
        void ClearCache();
    }

    /// <summary>
    /// Does not derive from IPropertyObjectManager, so a type can expose a peer bag with or without
    /// being a manager.
    /// </summary>
    public interface IPropertyObjectManagerWithPeerBag
    {
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Unknown")]
        IPropertyBag GetPeerBag();

        Guid PeerBagReference { get; }
    }
}

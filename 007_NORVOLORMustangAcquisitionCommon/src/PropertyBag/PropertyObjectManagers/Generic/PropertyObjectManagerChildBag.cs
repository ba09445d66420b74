using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.PropertyObjectManagers.Generic
{
    using System.Reflection;

    /// <summary>
    /// Provides management of a child bag.
    /// </summary>
    public class PropertyObjectManagerChildBag : PropertyObjectManager, IPropertyObjectManagerChildBag
    {
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Is fine")]
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Is fine")]
        private static readonly log4net.ILog logConsole = log4net.LogManager.GetLogger("Console");

        /// <summary>
        /// Construct a PropertyObjectManagerChildBag.
        /// </summary>
        /// <param name="propertyPath">The property ID.</param>
        /// <param name="displayString">The display string of this property.</param>
        /// <param name="units">The units of this property.</param>
        /// <param name="formatString">The format string to use to present numbers in this property.</param>
        /// <param name="accessType">The read write access type of this property.</param>
        /// <param name="childBag">The child bag to wrap.</param>
        public PropertyObjectManagerChildBag(PropertyPath propertyPath, string displayString, string units, string formatString, PropertyObjectAccessType accessType, IPropertyBag childBag)
        {
            if (childBag == null)
                throw new ArgumentNullException("childBag");
            this.childBag = childBag;
            // Subscribes to the child bag for the manager's lifetime; Dispose does not
            // unsubscribe.
            this.childBag.PropertyChanged += new EventHandler<PropertyObjectChangedEventArgs>(OnChildBagPropertyChanged);
            CreatePropertyObjectInfo(propertyPath, displayString, units, accessType, formatString);
        }

        /// <summary>
        /// Creates a PropertyObjectManagerChildBag.
        /// </summary>
        /// <typeparam name="TId">The TId of the PropertyId enum. Must be a id that maps to a containing PropertyPath child ID.</typeparam>
        /// <param name="propertyId">The property ID.</param>
        /// <param name="accessType">The read write access type of this property.</param>
        /// <param name="childBag">The child bag to wrap.</param>
        /// <returns>A PropertyObjectManager.</returns>
        public static PropertyObjectManagerChildBag Create<TId>(TId propertyId, PropertyObjectAccessType accessType, IPropertyBag childBag)
        {
            if (childBag == null)
                throw new ArgumentNullException("childBag");
            if (null == propertyId)
                throw new ArgumentNullException("propertyId", "propertyId must be provided");

            PropertyAttribute epa = null;

            Type idType = propertyId.GetType();
            if (idType.IsEnum)
            {
                // Only enum IDs are checked for a PropertyAttribute; other ID types always get the
                // plain name and empty units and format.
                epa = idType.GetField(propertyId.ToString()).GetCustomAttributes(typeof(PropertyAttribute), false).SingleOrDefault() as PropertyAttribute;
            }

            if (epa != null)
                return new PropertyObjectManagerChildBag(PropertyPath.Create(propertyId), epa.DisplayString ?? propertyId.ToString(), epa.Units ?? string.Empty, epa.FormatString ?? string.Empty, accessType, childBag);
            return new PropertyObjectManagerChildBag(PropertyPath.Create(propertyId), propertyId.ToString(), string.Empty, string.Empty, accessType, childBag);
        }

        /// <summary>
        /// Creates a PropertyObjectManagerChildBag.
        /// </summary>
        /// <typeparam name="TId">The TId of the PropertyId enum. Must be a id that maps to a containing PropertyPath child ID.</typeparam>
        /// <param name="propertyId">The property ID.</param>
        /// <param name="accessType">The read write access type of this property.</param>
        /// <param name="childBag">The child bag to wrap.</param>
        /// <param name="displayString">The display string of this property.</param>
        /// <returns>A PropertyObjectManager.</returns>
        public static PropertyObjectManagerChildBag Create<TId>(TId propertyId, PropertyObjectAccessType accessType, IPropertyBag childBag, string displayString)
        {
            if (childBag == null)
                throw new ArgumentNullException("childBag");
            if (null == propertyId)
                throw new ArgumentNullException("propertyId", "propertyId must be provided");
            
            PropertyAttribute epa = null;

            Type idType = propertyId.GetType();
            if (idType.IsEnum)
            {
                epa = idType.GetField(propertyId.ToString()).GetCustomAttributes(typeof(PropertyAttribute), false).SingleOrDefault() as PropertyAttribute;
            }
            
            if (epa != null)
                return new PropertyObjectManagerChildBag(PropertyPath.Create(propertyId), displayString, epa.Units ?? string.Empty, epa.FormatString ?? string.Empty, accessType, childBag);
            return new PropertyObjectManagerChildBag(PropertyPath.Create(propertyId), displayString, string.Empty, string.Empty, accessType, childBag);
        }

        private void CreatePropertyObjectInfo(PropertyPath propertyPath, string displayString, string units, PropertyObjectAccessType accessType, string formatString)
        {
            PropertyObjectInfo = new PropertyObjectInfo(propertyPath, displayString, "(childbag)", units, accessType, PropertyObjectStorageType.ChildBag, formatString);
        }

        /// <summary>
        /// Provide information about a typed PropertyObject. This information is constructed a run time and is also not useful for a ChildBag,
        /// so the result of calling this method is mostly is mostly a pass through.
        /// </summary>
        /// <returns>An object.</returns>
        public PropertyObject GetObject()
        {
            // A child bag has no value of its own, so this returns a null value with reference 0
            // and DateTime.MinValue.
            return new PropertyObject(PropertyObjectInfo, null, 0, DateTime.MinValue);
        }

        /// <summary>
        /// Excutes an object, if implemented. Probably only TVoid objects.
        /// </summary>
        /// <param name="timeout">A variable length timeout.</param>
        /// <returns>True if it finished, false if it timed out.</returns>
        public bool ExecuteObject(TimeSpan? timeout)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sets the value of this property. This value represents a parameter coming from JSON converted to an CLR object. 
        /// This will be converted to a typed value appropriate for this property.  This can throw InvalidOperationException
        /// if the accessor is not set, or parameter cast fails.  Any other exceptions will be passed along
        /// from the accessor.
        /// </summary>
        /// <param name="value">Converted parameter value.</param>
        public void SetObject(object value, ValueEncoding valueEncoding)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Converts any object to a typed value object matching this property object manager.
        /// </summary>
        /// <param name="value">The object to convert.</param>
        /// <returns>Typed object. May return null.</returns>
        public object ConvertFromObject(object value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Converts a JSON message to an object.
        /// </summary>
        /// <param name="value">The string to convert.</param>
        /// <returns>The type of object.</returns>
        public object ConvertFromJSON(string value)
        {
            throw new NotSupportedException();
        }

        private IPropertyBag childBag;

        #region IPropertyOwner Members
        /// <summary>
        /// This is a function that returns the child bag.
        /// </summary>
        /// <returns>The child bag.</returns>
        public IPropertyBag GetPeerBag()
        {
            return childBag;
        }


        /// <summary>
        /// The reference guild.
        /// </summary>
        public Guid PeerBagReference
        {
            get { return childBag.Reference; }
        }

        #endregion

        public void SetCapability(NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities.ICapability capability)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Raised when a property's value changes. This can happen from the accessor updating a value, 
        /// or from anywhere that Value is set using app logic.
        /// </summary>
        public event EventHandler<PropertyObjectChangedEventArgs> PropertyChanged;

        /// <summary>
        /// Notify interested handlers when the property value has changed.
        /// </summary>
        /// <param name="propertyPath">The full property path of the modified property.</param>
        /// <param name="state"> arbitrary object</param>
        protected void OnPropertyChanged(PropertyPath propertyPath, object state)
        {
            // Value notices always need a path, because listeners find the changed child by it.
            if (null == propertyPath)
                throw new ArgumentNullException("propertyPath", "propertyPath must be provided");

            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyObjectChangedEventArgs(propertyPath, PropertyObjectChangeType.PropertyValueChanged, state));
        }

        void OnChildBagPropertyChanged(object sender, PropertyObjectChangedEventArgs e)
        {
            // Only value and variation changes are forwarded; other change types from the child
            // bag are dropped.
            switch (e.ChangeType)
            {
                case PropertyObjectChangeType.PropertyValueChanged:
                case PropertyObjectChangeType.PropertyVariationsChanged:
                    {
                        // Clones the path before appending the child's path, so this manager's own
                        // path is not changed; the result is this path followed by the child's
                        // full path.
                        var eventArgsFullPath = (PropertyPath)this.PropertyObjectInfo.FullPath.Clone();
                        eventArgsFullPath.AppendChild(e.FullPath);
                        OnPropertyChanged(eventArgsFullPath, e.State);
                    }
                    break;
            }
        }

        public void ClearCache()
        {
            // Clearing is passed on to the whole child bag.
            childBag.ClearCache();
        }


        #region IDispoable Members

        ~PropertyObjectManagerChildBag()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Dispose the the property object manager.
        /// </summary>
        public void Dispose()
        {
            // Dispose of the object
            Dispose(true);

            // Suppress finalization of this disposed instance
            GC.SuppressFinalize(this);
        }

        #endregion


    }
}

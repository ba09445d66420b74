namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Thrown when a proxy property's remote property is not (or no longer) in its bag.
    /// </summary>
    [Serializable]
    public class PropertyNotAvailableException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyNotAvailableException"/> class.
        /// </summary>
        public PropertyNotAvailableException(PropertyPath propertyPath)
            : base(string.Format(CultureInfo.InvariantCulture, "Property '{0}' is not available", propertyPath))
        {
            FullPath = propertyPath;
        }

        /// <summary>Gets the path of the property.</summary>
        public PropertyPath FullPath { get; private set; }
    }
}

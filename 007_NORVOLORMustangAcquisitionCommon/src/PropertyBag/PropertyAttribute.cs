namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    using System;

    /// <summary>
    /// Describes the property that an enum id names: its display text, value type, units and
    /// format. The bag's managers read it from the id's path.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class PropertyAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the text shown for the property.
        /// </summary>
        public string DisplayString { get; set; }

        /// <summary>
        /// Gets or sets the type of the property's value.
        /// </summary>
        public Type ValueType { get; set; }

        /// <summary>
        /// Gets or sets the units of the value.
        /// </summary>
        public string Units { get; set; }

        /// <summary>
        /// Gets or sets the format string used to show the value.
        /// </summary>
        public string FormatString { get; set; }
    }
}

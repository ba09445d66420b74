using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    /// <summary>
    /// Represents a specific component in the system.
    /// </summary>
    [DataContract(Name = "ComponentDescriptor", Namespace = Constants.DataContractNamespace)]
    [KnownType(typeof(FrameworkComponentDescriptor))]
    [KnownType(typeof(FunctionalModuleDescriptor))]
    public abstract class ComponentDescriptor : IComponentDescriptor
    {
        /// <summary>
        /// Initializes a new instance of the ComponentDescriptor class.
        /// </summary>
        /// <param name="id">Identifier of the component.</param>
        /// <param name="category">Component category.</param>
        /// <param name="componentType">Component type.</param>
        /// <param name="location">Component location.</param>
        /// <param name="description">Component location description.</param>
        /// <param name="uiIdElement">The UI identifying string for this component if it has a user interface element</param>
        /// <param name="uri">Consuming URI to this component</param>
        protected ComponentDescriptor(string id, ComponentCategory category, ComponentType componentType, int location, string description, string uiIdElement, Uri uri)
        {
            this.Id = id;
            this.Category = category;
            this.ComponentType = componentType;
            this.Location = location;
            this.Description = description;
            this.UiIdElement = uiIdElement;
            this.Uri = uri;
        }

        /// <summary>
        /// Checks for equality.
        /// </summary>
        /// <param name="obj">Other object.</param>
        /// <returns>True if equal, false otherwise.</returns>
        public override bool Equals(object obj)
        {
            if (null == obj)
            {
                return false;
            }

            var other = obj as ComponentDescriptor;

            if (null == other)
            {
                return false;
            }

            // The cheap enum checks run before the string comparison.
            if (this.Category != other.Category)
            {
                return false;
            }

            if (this.ComponentType != other.ComponentType)
            {
                return false;
            }

            // Ids are compared ordinally and ignoring case; UiIdElement below is compared
            // case-sensitively.
            if (string.Compare(this.Id, other.Id, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return false;
            }

            if (this.Location != other.Location)
            {
                return false;
            }

            if (this.UiIdElement != other.UiIdElement)
            {
                return false;
            }

            // Uri instances are compared with the Uri equality operator, which compares values
            // rather than references.
            if (this.Uri != other.Uri)
            {
                return false;
            }

            // Every compared field matches, so the descriptors are equal by value.
            return true;
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // Value-based hash over fields compared in Equals, with Id hashed ignoring case.
            unchecked
            {
                int hash = this.Category.GetHashCode();
                hash = (hash * 397) ^ this.ComponentType.GetHashCode();
                hash = (hash * 397) ^ (this.Id == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(this.Id));
                hash = (hash * 397) ^ this.Location;
                return hash;
            }
        }

        /// <summary>
        /// Gets the component category.
        /// </summary>
        [DataMember]
        public ComponentCategory Category { get; private set; }

        /// <summary>
        /// Gets the component Type.
        /// </summary>
        [DataMember]
        public ComponentType ComponentType { get; private set; }

        /// <summary>
        /// Gets the specific component description used to pass a more detailed description to the client than what is stated in the best practice where the good generic type exists for sensor, actuator, or managed power supply
        /// </summary>
        [DataMember]
        public string Description { get; private set; }

        /// <summary>
        /// Gets the component Id
        /// </summary>
        [DataMember]
        public string Id { get; private set; }

        /// <summary>
        /// Gets the location, ideally used for mmc types used more than once in the system such as gauges or temperature sensors to allow the client to locate a specific component and will be the same across all communication interfaces
        /// </summary>
        [DataMember]
        public int Location { get; private set; }

        /// <summary>
        /// Gets the user Interface id element this component is registered against if it is one
        /// </summary>
        [DataMember]
        public string UiIdElement { get; private set; }

        /// <summary>
        /// Gets the Uri for this component for the client to consume directly
        /// </summary>
        [DataMember]
        public Uri Uri { get; private set; }

        /// <summary>
        /// To string
        /// </summary>
        /// <returns>String representation of the type.</returns>
        public override string ToString()
        {
            // Location, description and Uri are left out of the text.
            return string.Format(CultureInfo.InvariantCulture, "[id: {0}; type: {1}; category: {2}]", this.Id, this.ComponentType, this.Category);
        }
    }
}

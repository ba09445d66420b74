using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
   /// <summary>
   /// Represents a specific framework component in the system.
   /// </summary>
   [DataContract(Name = "FrameworkComponentDescriptor", Namespace = Constants.DataContractNamespace)]
   public class FrameworkComponentDescriptor : ComponentDescriptor, IFrameworkComponentDescriptor
   {
        /// <summary>
        /// Initializes a new instance of the FrameworkComponentDescriptor class.
        /// </summary>
        /// <param name="id">Identifier of the component.</param>
        /// <param name="componentType">Component type.</param>
        /// <param name="location">Component location.</param>
        /// <param name="description">Component location description.</param>
        /// <param name="componentVersion">Component version information.</param>
        /// <param name="uiIdElement">The UI identifying string for this component if it has a user interface element</param>
        /// <param name="uri">The Consuming URI to this component</param>
        [JsonConstructor]
        public FrameworkComponentDescriptor(string id, ComponentType componentType, int location, string description, ComponentVersion componentVersion, string uiIdElement, Uri uri)
            : base(id, ComponentCategory.FrameworkComponent, componentType, location, description, uiIdElement, uri)
        {
            // Category is always FrameworkComponent for this type; the caller cannot choose it.
            this.ComponentVersion = componentVersion;
        }

        /// <summary>
        /// Initializes a new instance of the FrameworkComponentDescriptor class.
        /// </summary>
        /// <param name="id">Identifier of the component.</param>
        /// <param name="componentType">Component type.</param>
        /// <param name="location">Component location.</param>
        /// <param name="description">Component location description.</param>
        /// <param name="componentVersion">Component version information.</param>
        /// <param name="uiIdElement">The UI identifying string for this component if it has a user interface element</param>
        public FrameworkComponentDescriptor(string id, ComponentType componentType, int location, string description, ComponentVersion componentVersion, string uiIdElement)
            : this(id, componentType, location, description, componentVersion, uiIdElement, new Uri(id, UriKind.Relative))
        {
        }

        /// <summary>
        /// Initializes a new instance of the FrameworkComponentDescriptor class.
        /// </summary>
        /// <param name="id">Identifier of the component.</param>
        /// <param name="componentType">Component type.</param>
        /// <param name="description">Component location description.</param>
        /// <param name="componentVersion">Component version information.</param>
        /// <param name="uiIdElement">The UI identifying string for this component if it has a user interface element</param> 
        public FrameworkComponentDescriptor(string id, ComponentType componentType, string description, ComponentVersion componentVersion, string uiIdElement)
            : this(id, componentType, -1, description, componentVersion, uiIdElement)
        {            
        }

        /// <summary>
        /// Gets the version of the component.
        /// </summary>
        [DataMember]
        public ComponentVersion ComponentVersion { get; private set; }
    }
}

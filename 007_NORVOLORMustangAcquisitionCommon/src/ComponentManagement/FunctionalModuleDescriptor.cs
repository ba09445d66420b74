using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    /// <summary>
    /// Represents a specific functional module component in the system.
    /// </summary>
    [DataContract(Name = "FunctionalModuleDescriptor", Namespace = Constants.DataContractNamespace)]
    public class FunctionalModuleDescriptor : ComponentDescriptor, IFunctionalModuleDescriptor
    {
        /// <summary>
        /// Initializes a new instance of the FunctionalModuleDescriptor class.
        /// </summary>
        /// <param name="id">Identifier of the component.</param>
        /// <param name="componentType">Component type.</param>
        /// <param name="location">Component location.</param>
        /// <param name="description">Component location description.</param>
        /// <param name="uiIdElement">The UI identifying string for this component if it has a user interface element</param> 
        /// <param name="uri">Consuming URI to this component</param>
        [JsonConstructor]
        public FunctionalModuleDescriptor(string id, ComponentType componentType, int location, string description, string uiIdElement, Uri uri)
            : base(id, ComponentCategory.FunctionalModule, componentType, location, description, uiIdElement, uri)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the FunctionalModuleDescriptor class.
        /// </summary>
        /// <param name="id">Identifier of the component.</param>
        /// <param name="componentType">Component type.</param>
        /// <param name="location">Component location.</param>
        /// <param name="description">Component location description.</param>
        /// <param name="uiIdElement">The UI identifying string for this component if it has a user interface element</param> 
        public FunctionalModuleDescriptor(string id, ComponentType componentType, int location, string description, string uiIdElement)
            : this(id, componentType, location, description, uiIdElement, new Uri(id, UriKind.Relative))
        {
        }

        /// <summary>
        /// Initializes a new instance of the FunctionalModuleDescriptor class.
        /// </summary>
        /// <param name="id">Identifier of the component.</param>
        /// <param name="componentType">Component type.</param>
        /// <param name="description">Component location description.</param>
        /// <param name="uiIdElement">The UI identifying string for this component if it has a user interface element</param>
        public FunctionalModuleDescriptor(string id, ComponentType componentType, string description, string uiIdElement)
            : this(id, componentType, -1, description, uiIdElement)
        {
        }
   }
}

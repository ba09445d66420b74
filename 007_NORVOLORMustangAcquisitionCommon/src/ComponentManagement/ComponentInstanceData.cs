using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    /// <summary>
    /// Data contract class used for the returning data instances given identifying component details
    /// </summary>
    [DataContract(Name = "ComponentInstanceData", Namespace = Constants.DataContractNamespace)]
    public class ComponentInstanceData
    {
        /// <summary>
        /// Initializes a new instance of the ComponentInstanteData class.
        /// </summary>
        /// <param name="firstComponent">First component index for a given mmc identifier</param>
        /// <param name="totalComponents">Total components available</param>
        public ComponentInstanceData(uint firstComponent, uint totalComponents)
        {
            // Neither value is checked; no relation between the first index and the total is
            // enforced here.
            this.FirstComponent = firstComponent;
            this.TotalComponents = totalComponents;
        }

        /// <summary>
        /// Gets the first component as index given a specified mmc identifier. If there are multiple components of a give mmc (e.g. gauge3 and gauge6) this component is the index of the first component available by communication interface
        /// </summary>
        [DataMember]
        public uint FirstComponent { get; private set; }

        /// <summary>
        /// Gets the total components available by mmc
        /// </summary>
        [DataMember]
        public uint TotalComponents { get; private set; }
    }
}

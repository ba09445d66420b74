using System.Runtime;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    /// <summary>
    /// A fault encountered while processing a component management request.
    /// </summary>
    [DataContract(Name = "ComponentManagementFault", Namespace = Constants.DataContractNamespace)]
    public class ComponentManagementFault
    {
    }
}

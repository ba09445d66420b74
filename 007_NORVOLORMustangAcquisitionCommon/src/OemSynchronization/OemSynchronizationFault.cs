/*
 * An empty data contract in the OEM synchronization namespace. It has no members, so only its type
 * is carried.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.OemSynchronization
{
    [DataContract(Name = "OemSynchronizationFault", Namespace = "http://vendor.example/saturn/common/oemsynchronization")]
    public class OemSynchronizationFault
    {
        public OemSynchronizationFault()
        {
        }
    }
}

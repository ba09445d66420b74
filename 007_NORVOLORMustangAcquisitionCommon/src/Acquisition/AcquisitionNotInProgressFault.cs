/*
 * Empty fault contract deriving from AcquisitionFault under its own contract name, adding no data
 * members.
 */
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition
{
    [DataContract(
        Name = "AcquisitionNotInProgressFault",
        Namespace = "http://contracts.example/saturn/common/acquisition")]
    public class AcquisitionNotInProgressFault : AcquisitionFault
    {
    }
}

/*
 * Empty data contract with no members; AcquisitionNotInProgressFault derives from it, making it a
 * base fault type.
 */
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition
{
    [DataContract(
        Name = "AcquisitionFault",
        Namespace = "http://contracts.example/saturn/common/acquisition")]
    public class AcquisitionFault
    {
    }
}

/*
 * An empty data contract type with no members, so serialized instances carry no data.
 */
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    [DataContract(Name = "BeamControlFault", Namespace = "http://vendor.example/saturn/common/beamcontrol")]
    public class BeamControlFault
    {
    }
}

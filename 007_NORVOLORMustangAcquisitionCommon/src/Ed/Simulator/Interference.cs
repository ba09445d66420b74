/*
 * Mutable simulator setting that describes one interference source by type, magnitude and period.
 * Unset integer members default to zero.
 */
using System;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Simulator
{
  [Serializable]
  [DataContract(Name = "Interference", Namespace = "http://norvolor.oxford.instruments.com/acquisition/saturn/ed/simulator")]
  public class Interference
  {
    /// <summary>
    /// The serialized member takes the property name as spelled, so renaming the property changes
    /// the contract.
    /// </summary>
    [DataMember]
    public InterferenceType InterFerenceType { get; set; }

    [DataMember]
    public Int32 Magnitude { get; set; }

    [DataMember]
    public Int32 Period_uSec { get; set; }
  }
}

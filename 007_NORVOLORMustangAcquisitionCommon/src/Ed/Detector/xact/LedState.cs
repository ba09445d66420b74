/*
 * Immutable serializable record of whether one identified LED is on, set once through the
 * constructor and carried as a data contract.
 */
using System;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.xact
{
  [Serializable]
  [DataContract(Name = "LedState", Namespace = "http://norvolor.oxford.instruments.com/saturn/common/ed/detector/xact")]
  public class LedState
  {
    public LedState(LedIdentifier ledIdentifier, bool on)
    {
      LedIdentifier = ledIdentifier;
      On = on;
    }

    [DataMember]
    public LedIdentifier LedIdentifier { get; private set; }

    [DataMember]
    public bool On { get; private set; }
  }
}

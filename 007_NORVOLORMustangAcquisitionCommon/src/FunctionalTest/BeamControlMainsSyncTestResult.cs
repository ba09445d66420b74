/*
 * Records two flags from a mains sync test as a serializable data contract: whether the input
 * stimulus was enabled and whether an external sync signal was detected. Both are set once by the
 * constructor and are only read afterwards.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
  using System.Runtime.Serialization;

  /// <summary>
  /// Test result for MainsSyncTest
  /// </summary>
  [DataContract(
    Name = "BeamControlMainsSyncTestResult",
    Namespace = "http://schemas.example/saturn/common/functionaltest")]
  public class BeamControlMainsSyncTestResult
  {
    public BeamControlMainsSyncTestResult(bool inputStimulusEnabled, bool externalSyncSignalDetected)
    {
      this.InputStimulusEnabled = inputStimulusEnabled;
      this.ExternalSyncSignalDetected = externalSyncSignalDetected;
    }

    [DataMember]
    public bool ExternalSyncSignalDetected { get; private set; }

    [DataMember]
    public bool InputStimulusEnabled { get; private set; }
  }
}

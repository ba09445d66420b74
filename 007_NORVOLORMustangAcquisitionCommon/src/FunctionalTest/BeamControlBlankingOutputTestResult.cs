/*
 * Records one blanking output test as a serializable data contract: the IoState that was
 * requested, the state read back, and the state read back on the negated signal. All three are
 * fixed by the constructor and have private setters. The class holds no rule for comparing them,
 * so the code that reads the result decides pass or fail.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
  using System.Runtime.Serialization;
  using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Io;

  /// <summary>
  /// Test result for BlankingOutputTest
  /// </summary>
  [DataContract(
    Name = "BeamControlBlankingOutputTestResult",
    Namespace = "http://schemas.example/saturn/common/functionaltest")]
  public class BeamControlBlankingOutputTestResult
  {
    public BeamControlBlankingOutputTestResult(
      IoState requestedState,
      IoState actualState,
      IoState actualState_Negated)
    {
      this.RequestedState = requestedState;
      this.ActualState = actualState;
      this.ActualState_Negated = actualState_Negated;
    }

    [DataMember]
    public IoState ActualState { get; private set; }

    [DataMember]
    public IoState ActualState_Negated { get; private set; }

    [DataMember]
    public IoState RequestedState { get; private set; }
  }
}

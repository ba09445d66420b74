/*
 * Records one reading from an expansion port inputs test as a serializable data contract: which
 * input was driven, which was measured, and the state read on the measured one.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
  using System.Runtime.Serialization;

  /// <summary>
  /// Test result for an expansion port inputs test
  /// </summary>
  [DataContract(
    Name = "ExpansionPortInputsTestResult",
    Namespace = "http://schemas.example/saturn/common/functionaltest")]
  public class ExpansionPortInputsTestResult
  {
    public ExpansionPortInputsTestResult(
      byte expansionPortInputIndex_Driven,
      byte expansionPortInputIndex_Measured,
      bool expansionPortInputState)
    {
      this.ExpansionPortInputIndex_Driven = expansionPortInputIndex_Driven;
      this.ExpansionPortInputIndex_Measured = expansionPortInputIndex_Measured;
      this.ExpansionPortInputState = expansionPortInputState;
    }

    /// <summary>
    /// ExpansionPortInput being driven
    /// </summary>
    [DataMember]
    public byte ExpansionPortInputIndex_Driven { get; private set; }

    /// <summary>
    /// ExpansionPortInput being measured
    /// </summary>
    [DataMember]
    public byte ExpansionPortInputIndex_Measured { get; private set; }

    /// <summary>
    /// This is the state read on ExpansionPortInputIndex_Measured. When the driven and measured
    /// indexes differ, it shows whether driving one input appears on another.
    /// </summary>
    [DataMember]
    public bool ExpansionPortInputState { get; private set; }
  }
}

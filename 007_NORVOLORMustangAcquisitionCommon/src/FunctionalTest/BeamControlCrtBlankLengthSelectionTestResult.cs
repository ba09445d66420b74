/*
 * Pairs an expected and an actual blank length, both doubles with a microsecond suffix, in a
 * serializable data contract. No pass or fail rule lives here, so comparing the two is left to
 * whoever reads the result.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
  using System.Runtime.Serialization;

  /// <summary>
  /// Test result for BlankLengthSelectionTest
  /// </summary>
  [DataContract(
    Name = "BeamControlCrtBlankLengthSelectionTestResult",
    Namespace = "http://schemas.example/saturn/common/functionaltest")]
  public class BeamControlCrtBlankLengthSelectionTestResult
  {
    public BeamControlCrtBlankLengthSelectionTestResult(double expectedLength_us, double actualLength_us)
    {
      this.ExpectedLength_us = expectedLength_us;
      this.ActualLength_us = actualLength_us;
    }

    [DataMember]
    public double ActualLength_us { get; private set; }

    [DataMember]
    public double ExpectedLength_us { get; private set; }
  }
}

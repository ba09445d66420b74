/*
 * Compares expected and measured per-port power states. The constructor stores both arrays, the
 * getter methods hand them back as stored, and Passed decides the outcome from them.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
  using System.Linq;
  using System.Runtime.Serialization;

  /// <summary>
  /// CAS Test Result Class
  /// </summary>
  [DataContract(
    Name = "CasPowerResult",
    Namespace = "http://schemas.example/saturn/common/functionaltest")]
  public class CasPowerTestResult
  {
    /// <summary>
    /// Actual power state of the CAS ports
    /// </summary>
    [DataMember]
    private bool[] actualPowerState;

    /// <summary>
    /// Expected power state of the CAS ports
    /// </summary>
    [DataMember]
    private bool[] expectedPowerState;

    /// <summary>
    /// Both arrays are kept by reference, so later changes by the caller also change what the
    /// getters return and what Passed reports.
    /// </summary>
    public CasPowerTestResult(bool[] expectedPowerState, bool[] actualPowerState)
    {
      this.expectedPowerState = expectedPowerState;
      this.actualPowerState = actualPowerState;
    }

    public bool[] GetActualPowerState()
    {
      return this.actualPowerState;
    }

    public bool[] GetExpectedPowerState()
    {
      return this.expectedPowerState;
    }

    /// <summary>
    /// A null array or a length mismatch fails outright. Otherwise every element must match in
    /// order: {true,false} against {true,true} fails at index 1.
    /// </summary>
    public bool Passed
    {
      get
      {
        if (this.expectedPowerState == null || this.actualPowerState == null)
        {
          return false;
        }

        if (this.expectedPowerState.Length != actualPowerState.Length)
        {
          return false;
        }

        return this.expectedPowerState.SequenceEqual(this.actualPowerState);
      }
    }
  }
}

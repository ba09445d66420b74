namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
  using System.Runtime.Serialization;

  /// <summary>
  /// CAS Test Result Class
  /// </summary>
  [DataContract(
    Name = "CasTestResult",
    Namespace = "http://schemas.example/saturn/common/functionaltest")]
  public class CasLoopbackTestResult
  {
    /// <summary>
    /// Records one checked port during a CAS loopback test, along with the driven and loopback
    /// ports for that test.
    /// </summary>
    public CasLoopbackTestResult(
      CasTestType casTestType,
      byte casPortIndex_Driven,
      byte casPortIndex_Loopback,
      byte casPortIndex_Checked,
      bool driveState,
      bool acquiringState,
      bool movingState)
    {
      this.CasTestType = casTestType;
      this.CasPortIndex_Driven = casPortIndex_Driven;
      this.CasPortIndex_Loopback = casPortIndex_Loopback;
      this.CasPortIndex_Checked = casPortIndex_Checked;
      this.DriveState = driveState;
      this.AcquiringState = acquiringState;
      this.MovingState = movingState;
    }

    /// <summary>
    /// Acquiring State of the Checked Port
    /// </summary>
    [DataMember]
    public bool AcquiringState { get; private set; }

    /// <summary>
    /// CAS Port Index of the Checked Port
    /// </summary>
    [DataMember]
    public byte CasPortIndex_Checked { get; private set; }

    /// <summary>
    /// CAS Port Index of the Driven Port
    /// </summary>
    [DataMember]
    public byte CasPortIndex_Driven { get; private set; }

    /// <summary>
    /// CAS Port Index of the Loopback Port
    /// </summary>
    [DataMember]
    public byte CasPortIndex_Loopback { get; private set; }

    /// <summary>
    /// Test that was used for this result 
    /// </summary>
    [DataMember]
    public CasTestType CasTestType { get; private set; }

    /// <summary>
    /// Desired Drive State
    /// </summary>
    [DataMember]
    public bool DriveState { get; private set; }

    /// <summary>
    /// Moving State of the Checked Port
    /// </summary>
    [DataMember]
    public bool MovingState { get; private set; }

    /// <summary>
    /// Whether or not the port passed the test
    /// </summary>
    public bool Passed
    {
      get
      {
        bool isPortDrivenPort = (this.CasPortIndex_Driven == this.CasPortIndex_Checked);
        bool isPortLoopbackPort = (this.CasPortIndex_Loopback == this.CasPortIndex_Checked);
        // Only the state matching the test type is judged: AcquiringState for Acquiring,
        // MovingState for any other type.
        bool isTestCorrectTest = (this.CasTestType == CasTestType.Acquiring) ? AcquiringState : MovingState;

        // The driven and loopback ports must follow DriveState, and every other port must read
        // inactive. For example, with DriveState false, the driven port passes only when its state
        // is false.
        if (isPortDrivenPort || isPortLoopbackPort)
        {
          // Expect this port to have the same state as the DriveState
          return isTestCorrectTest == this.DriveState;
        }
        else
        {
          // Expect this port to not be active
          return !isTestCorrectTest;
        }
      }
    }
  }
}

/*
 * Holds a drive pattern and a sense pattern as two boolean arrays and returns them through getter
 * methods rather than properties. Both arrays are stored and returned by reference, so the caller
 * and this object share them.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
  using System.Runtime.Serialization;

  /// <summary>
  /// ED Channel to Restore Line Connectivity Result
  /// </summary>
  [DataContract(
    Name = "EdDetectorRestoreLineSenseTestResult",
    Namespace = "http://schemas.example/saturn/common/functionaltest")]
  public class EdDetectorRestoreLineSenseTestResult
  {
    [DataMember]
    private bool[] channelDrives;

    [DataMember]
    private bool[] channelSenses;

    public EdDetectorRestoreLineSenseTestResult(bool[] channelDrives, bool[] channelSenses)
    {
      this.channelDrives = channelDrives;
      this.channelSenses = channelSenses;
    }

    public bool[] GetChannelDrives()
    {
      return this.channelDrives;
    }

    public bool[] GetChannelSenses()
    {
      return this.channelSenses;
    }
  }
}

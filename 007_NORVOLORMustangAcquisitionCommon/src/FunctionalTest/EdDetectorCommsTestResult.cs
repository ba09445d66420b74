/*
 * Records one ED detector comms cycle: the bytes written, the bytes read back and any failure
 * text, for a channel, connector and cycle index. The JSON constructor chains to the failure
 * constructor with an empty message and then fills in the read bytes. So a successful result has
 * both arrays and an empty FailureMessage, while one built by the failure constructor has null
 * read data.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
  using System.Runtime.Serialization;
  using Newtonsoft.Json;

  /// <summary>
  /// ED Detector Comms Test Result
  /// </summary>
  [DataContract(
    Name = "EdDetectorCommsTestResult",
    Namespace = "http://schemas.example/saturn/common/functionaltest")]
  public class EdDetectorCommsTestResult
  {
    [DataMember]
    private byte[] readData;

    [DataMember]
    private byte[] writeData;

    [JsonConstructor]
    public EdDetectorCommsTestResult(
      byte channelIndex,
      EdChannelConnector edChannelConnector,
      byte cycleIndex,
      byte[] writeData,
      byte[] readData)
      : this(channelIndex, edChannelConnector, cycleIndex, writeData, string.Empty)
    {
      this.readData = readData;
    }

    public EdDetectorCommsTestResult(
      byte channelIndex,
      EdChannelConnector edChannelConnector,
      byte cycleIndex,
      byte[] writeData,
      string failureMessage)
    {
      this.ChannelIndex = channelIndex;
      this.EdChannelConnector = edChannelConnector;
      this.CycleIndex = cycleIndex;
      this.writeData = writeData;
      // An explicit null marks that nothing was read. When the JSON constructor chains here, it
      // overwrites this value afterwards.
      this.readData = null;
      this.FailureMessage = failureMessage;
    }

    [DataMember]
    public byte ChannelIndex { get; private set; }

    /// <summary>
    /// Whether or not the channel failed the comm test
    /// </summary>
    public bool CommsFailure
    {
      // Null, empty or whitespace-only text counts as no failure, so the empty string supplied by
      // the JSON constructor reads as success.
      get { return !string.IsNullOrWhiteSpace(this.FailureMessage); }
    }

    [DataMember]
    public byte CycleIndex { get; private set; }

    [DataMember]
    public EdChannelConnector EdChannelConnector { get; private set; }

    [DataMember]
    public string FailureMessage { get; private set; }

    public byte[] GetReadData()
    {
      return this.readData;
    }

    public byte[] GetWriteData()
    {
      return this.writeData;
    }
  }
}

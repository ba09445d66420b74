/*
 * Summarizes interrupt activity for one ED channel on a given connector as a serializable data
 * contract. It holds a count of interrupts from the expected source plus InterruptData entries for
 * any others.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
  using System.Collections.ObjectModel;
  using System.Runtime.Serialization;

  /// <summary>
  /// ChannelPost Pre ADC Error and Attention Detector Data
  /// </summary>
  [DataContract(
    Name = "EdDetectorAttentionTestResult",
    Namespace = "http://schemas.example/saturn/common/functionaltest")]
  public class EdDetectorAttentionTestResult
  {
    /// <summary>
    /// The unexpected-interrupt collection is stored exactly as passed, without a copy, so it is
    /// null if the caller passes null. Nothing here checks it against the expected-source count,
    /// and the count itself is not range-checked.
    /// </summary>
    public EdDetectorAttentionTestResult(
      byte channelIndex,
      EdChannelConnector edChannelConnector,
      int numberOfInterruptsFromExpectedSource,
      ReadOnlyCollection<InterruptData> unexpectedInterrupts)
    {
      this.ChannelIndex = channelIndex;
      this.EdChannelConnector = edChannelConnector;
      this.NumberOfInterruptsFromExpectedSource = numberOfInterruptsFromExpectedSource;
      this.UnexpectedInterrupts = unexpectedInterrupts;
    }

    [DataMember]
    public byte ChannelIndex { get; private set; }

    [DataMember]
    public EdChannelConnector EdChannelConnector { get; private set; }

    [DataMember]
    public int NumberOfInterruptsFromExpectedSource { get; private set; }

    [DataMember]
    public ReadOnlyCollection<InterruptData> UnexpectedInterrupts { get; private set; }
  }
}

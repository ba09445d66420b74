namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
  using System;
  using System.Runtime.Serialization;
  using Newtonsoft.Json;

  /// <summary>
  /// Measurement for ED ADC Connectivity Test
  /// </summary>
  [DataContract(
    Name = "EdAdcConnectivityMeasurement",
    Namespace = "http://schemas.example/saturn/common/functionaltest")]
  public class EdAdcConnectivityMeasurement
  {
    /// <summary>
    /// Json.NET uses this constructor. FailureMessage is set to empty, so a deserialized instance
    /// carries no failure text.
    /// </summary>
    [JsonConstructor]
    public EdAdcConnectivityMeasurement(byte channelIndex, int expectedAdcValue, int actualAdcValue)
      : this(channelIndex, expectedAdcValue, string.Empty)
    {
      this.ActualAdcValue = actualAdcValue;
    }

    /// <summary>
    /// The failure path leaves ActualAdcValue at 0, so read FailureMessage before trusting that
    /// value.
    /// </summary>
    public EdAdcConnectivityMeasurement(byte channelIndex, int expectedAdcValue, string failureMessage)
      : this(channelIndex, failureMessage)
    {
      this.ExpectedAdcValue = expectedAdcValue;
    }

    /// <summary>
    /// Only the channel and message are set here, and both ADC values stay 0.
    /// </summary>
    public EdAdcConnectivityMeasurement(byte channelIndex, string failureMessage)
    {
      this.ChannelIndex = channelIndex;
      this.FailureMessage = failureMessage;
    }

    /// <summary>
    /// Actual ADC Value Read
    /// </summary>
    [DataMember]
    public int ActualAdcValue { get; private set; }

    /// <summary>
    /// ED Channel Index This Measurement is for
    /// </summary>
    [DataMember]
    public byte ChannelIndex { get; private set; }

    /// <summary>
    /// Expected ADC Value
    /// </summary>
    [DataMember]
    public int ExpectedAdcValue { get; private set; }

    /// <summary>
    /// Failure Message
    /// </summary>
    [DataMember]
    public string FailureMessage { get; private set; }
  }
}

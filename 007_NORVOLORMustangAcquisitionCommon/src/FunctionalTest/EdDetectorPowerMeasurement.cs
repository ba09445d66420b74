/*
 * Stores one voltage and current reading for an ED channel and connector under a given
 * EdDetectorPowerLoad, as a serializable data contract. The values come only through the
 * constructor and have private setters, so a measurement is fixed once it is built. No limits are
 * checked here.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
  using System.Runtime.Serialization;

  /// <summary>
  /// Result for Current Measurement in the ED Detector Power Test
  /// </summary>
  [DataContract(
    Name = "EdDetectorPowerMeasurement",
    Namespace = "http://schemas.example/saturn/common/functionaltest")]
  public class EdDetectorPowerMeasurement
  {
    public EdDetectorPowerMeasurement(
      byte channelIndex,
      EdChannelConnector edChannelConnector,
      EdDetectorPowerLoad edDetectorLoad,
      double voltage,
      double current)
    {
      this.ChannelIndex = channelIndex;
      this.EdChannelConnector = edChannelConnector;
      this.EdDetectorLoad = edDetectorLoad;
      this.Voltage = voltage;
      this.Current = current;
    }

    [DataMember]
    public byte ChannelIndex { get; private set; }

    [DataMember]
    public double Current { get; private set; }

    [DataMember]
    public EdChannelConnector EdChannelConnector { get; private set; }

    [DataMember]
    public EdDetectorPowerLoad EdDetectorLoad { get; private set; }

    [DataMember]
    public double Voltage { get; private set; }
  }
}

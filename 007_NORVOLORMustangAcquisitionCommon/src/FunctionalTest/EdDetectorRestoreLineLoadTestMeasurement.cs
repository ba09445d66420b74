/*
 * Serializable data contract for one restore-line voltage reading. The constructor fixes all five
 * values, and the private setters keep them unchanged afterwards.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
  using System.Runtime.Serialization;

  /// <summary>
  /// Measurement for EDDetectorRestoreLineLoad
  /// </summary>
  [DataContract(
    Name = "EdDetectorRestoreLineLoadTestMeasurement",
    Namespace = "http://schemas.example/saturn/common/functionaltest")]
  public class EdDetectorRestoreLineLoadTestMeasurement
  {
    public EdDetectorRestoreLineLoadTestMeasurement(
      byte edChannelIndex_Loaded,
      byte edChannelIndex_Measured,
      EdChannelConnector edChannelConnector,
      EdDetectorRestoreLoad edDetectorRestoreLoad,
      double voltage)
    {
      this.EdChannelIndex_Loaded = edChannelIndex_Loaded;
      this.EdChannelIndex_Measured = edChannelIndex_Measured;
      this.EdChannelConnector = edChannelConnector;
      this.EdDetectorRestoreLoad = edDetectorRestoreLoad;
      this.Voltage = voltage;
    }

    [DataMember]
    public EdChannelConnector EdChannelConnector { get; private set; }

    /// <summary>
    /// Channel that is being loaded.
    /// </summary>
    [DataMember]
    public byte EdChannelIndex_Loaded { get; private set; }

    /// <summary>
    /// Channel Index being measured.
    /// </summary>
    [DataMember]
    public byte EdChannelIndex_Measured { get; private set; }

    /// <summary>
    /// EdDetectorRestoreLoad on EdChannelIndex_Loaded
    /// </summary>
    [DataMember]
    public EdDetectorRestoreLoad EdDetectorRestoreLoad { get; private set; }

    /// <summary>
    /// Voltage is the reading on EdChannelIndex_Measured while EdDetectorRestoreLoad is on
    /// EdChannelIndex_Loaded. When the two indexes are equal, the reading comes from the loaded
    /// channel itself, and different indexes show the effect on another channel.
    /// </summary>
    [DataMember]
    public double Voltage { get; private set; }
  }
}

/*
 * Stores one voltage reading as a serializable data contract, together with the index of the
 * driven channel, the index of the measured channel and the connector. Keeping the two indexes
 * separate lets a reading pair any driven channel with any measured one, and equal indexes mean
 * the channel was measured on itself.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
  using System.Runtime.Serialization;

  /// <summary>
  /// Voltage coming from ED Channel
  /// </summary>
  [DataContract(
    Name = "EdChannelDiagnosticData",
    Namespace = "http://schemas.example/saturn/common/functionaltest")]
  public class EdChannelDiagnosticData
  {
    public EdChannelDiagnosticData(
      byte edChannelIndex_Driven,
      byte edChannelIndex_Measured,
      EdChannelConnector edChannelConnector,
      double voltage)
    {
      this.EdChannelIndex_Driven = edChannelIndex_Driven;
      this.EdChannelIndex_Measured = edChannelIndex_Measured;
      this.EdChannelConnector = edChannelConnector;
      this.Voltage = voltage;
    }

    [DataMember]
    public EdChannelConnector EdChannelConnector { get; private set; }

    [DataMember]
    public byte EdChannelIndex_Driven { get; private set; }

    [DataMember]
    public byte EdChannelIndex_Measured { get; private set; }

    [DataMember]
    public double Voltage { get; private set; }
  }
}

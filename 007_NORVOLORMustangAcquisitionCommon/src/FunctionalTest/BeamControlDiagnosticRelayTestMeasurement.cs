/*
 * Extends the imaging test measurement base with one flag that records whether diagnostic routing
 * was enabled when the reading was taken.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
  using System.Runtime.Serialization;

  /// <summary>
  /// Class to hold DiagnosticRelayTest results.
  /// </summary>
  [DataContract(
    Name = "BeamControlDiagnosticRelayTestMeasurement",
    Namespace = "http://schemas.example/saturn/common/functionaltest")]
  public class BeamControlDiagnosticRelayTestMeasurement : ImagingTestMeasurementBase
  {
    /// <summary>
    /// Forwards channel, ADC value and error flag to the base, with a fixed 0 as the base's third
    /// argument.
    /// </summary>
    public BeamControlDiagnosticRelayTestMeasurement(
      byte channel,
      bool diagnosticRoutingEnabled,
      uint adcValue,
      bool adcError)
      : base(channel, adcValue, 0, adcError)
    {
      this.DiagnosticRoutingEnabled = diagnosticRoutingEnabled;
    }

    /// <summary>
    /// Unlike the other values, this flag has a public setter, so it can change after construction.
    /// </summary>
    [DataMember]
    public bool DiagnosticRoutingEnabled { get; set; }
  }
}

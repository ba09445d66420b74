/*
 * Holds one ADC measurement as a serializable data contract: an integer identifier and its
 * samples, exposed through a read-only view.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
  using System.Collections.ObjectModel;
  using System.Runtime.Serialization;

  /// <summary>
  /// ADC Measurement
  /// </summary>
  [DataContract(
    Name = "AdcMeasurement",
    Namespace = "http://schemas.example/saturn/common/functionaltest")]
  public class AdcMeasurement
  {
    public AdcMeasurement(int identifier, double[] data)
    {
      this.Identifier = identifier;
      // ReadOnlyCollection wraps the array without copying it, so later writes to the caller's
      // array show through Data, and a null array throws ArgumentNullException.
      this.Data = new ReadOnlyCollection<double>(data);
    }

    [DataMember]
    public ReadOnlyCollection<double> Data { get; private set; }

    [DataMember]
    public int Identifier { get; private set; }
  }
}

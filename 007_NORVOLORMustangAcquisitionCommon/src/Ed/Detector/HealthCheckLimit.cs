/*
 * Holds the accepted range for one health-check property, keyed by an identifier of any type, as
 * an immutable data contract.
 */
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector
{
  [DataContract(Name = "HealthCheckLimit", Namespace = "http://norvolor.oxford.instruments.com/saturn/common/ed/detector")]
  public class HealthCheckLimit<T>
  {
    /// <summary>
    /// Values are stored as given, with no check that minimum is below maximum.
    /// </summary>
    public HealthCheckLimit(T propertyId, double minimum, double maximum)
    {
      PropertyId = propertyId;
      Minimum = minimum;
      Maximum = maximum;
    }

    [DataMember]
    public T PropertyId { get; private set; }

    [DataMember]
    public double Maximum { get; private set; }

    [DataMember]
    public double Minimum { get; private set; }

  }
}

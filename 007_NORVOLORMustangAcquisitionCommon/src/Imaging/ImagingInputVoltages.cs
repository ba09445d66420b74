namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging
{
  using System;
  using System.Globalization;
  using System.Runtime.Serialization;

  /// <summary>
  /// Class to hold black and white input voltages for imaging
  /// </summary>
  [DataContract(
    Name = "ImagingInputVoltages",
    Namespace = "http://schemas.example/saturn/common/imaging")]
  public class ImagingInputVoltages : IEquatable<ImagingInputVoltages>
  {
    /// <summary>
    /// The parameterless constructor leaves both voltages at 0.
    /// </summary>
    public ImagingInputVoltages()
    {
    }

    public ImagingInputVoltages(double black, double white)
    {
      this.Black = black;
      this.White = white;
    }

    [DataMember]
    public double Black { get; set; }
    [DataMember]
    public double White { get; set; }

    public override string ToString()
    {
      // Three decimals with the invariant culture, for example "Black: 0.200, White: 1.000".
      return string.Format(CultureInfo.InvariantCulture, "Black: {0:F3}, White: {1:F3}", this.Black, this.White);
    }

    public override bool Equals(object obj)
    {
      // Exact type match, so a derived type never equals a base instance.
      if (obj == null || GetType() != obj.GetType())
      {
        return false;
      }

      return this.Equals(obj as ImagingInputVoltages);
    }

    public bool Equals(ImagingInputVoltages other)
    {
      // If parameter is null return false.
      if ((object)other == null)
      {
        return false;
      }

      // This is exact floating-point comparison, so values that differ only by rounding are not
      // equal.
      return (this.Black == other.Black) &&
             (this.White == other.White);
    }

    public override int GetHashCode()
    {
      // XOR makes swapped values hash the same, and equal black and white hash to 0. This only
      // affects hash distribution, not correctness.
      return this.Black.GetHashCode() ^
             this.White.GetHashCode();
    }

    public static bool operator ==(ImagingInputVoltages a, ImagingInputVoltages b)
    {
      // If both are null, or both are same instance, return true.
      if (System.Object.ReferenceEquals(a, b))
      {
        return true;
      }

      // If one is null, but not both, return false.
      if (((object)a == null) || ((object)b == null))
      {
        return false;
      }

      return a.Equals(b);
    }

    public static bool operator !=(ImagingInputVoltages a, ImagingInputVoltages b)
    {
      return !(a == b);
    }
  }
}

/*
 * Stores an in and an out speed as floats in a serializable data contract with value equality.
 * Equals compares both speeds, the operators defer to it after reference and null checks, and
 * GetHashCode XORs the two float hashes.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Slide
{
  using System;
  using System.Runtime.Serialization;

  [DataContract(Name = "SlideSpeeds", Namespace = "http://schemas.example/saturn/common/slide")]
  public class SlideSpeeds
  {
    public SlideSpeeds(float inSpeed, float outSpeed)
    {
      this.InSpeed = inSpeed;
      this.OutSpeed = outSpeed;
    }

    [DataMember]
    public float InSpeed { get; set; }

    [DataMember]
    public float OutSpeed { get; set; }

    public override bool Equals(object obj)
    {
      SlideSpeeds other = obj as SlideSpeeds;

      if (null == other)
      {
        return false;
      }

      // The float != operator matches values exactly, with no tolerance.
      if (other.InSpeed != this.InSpeed)
      {
        return false;
      }

      if (other.OutSpeed != this.OutSpeed)
      {
        return false;
      }

      return true;
    }

    public override int GetHashCode()
    {
      // Equal speeds give equal field hashes, so this stays consistent with Equals; swapping the
      // in and out values gives the same hash.
      return this.InSpeed.GetHashCode() ^ this.OutSpeed.GetHashCode();
    }

    public static bool operator ==(SlideSpeeds slideSpeeds1, SlideSpeeds slideSpeeds2)
    {
      if (ReferenceEquals(slideSpeeds1, slideSpeeds2))
      {
        return true;
      }

      // One null and one non-null argument are unequal.
      if (ReferenceEquals(slideSpeeds1, null) || ReferenceEquals(slideSpeeds2, null))
      {
        return false;
      }

      return slideSpeeds1.Equals(slideSpeeds2);
    }

    public static bool operator !=(SlideSpeeds slideSpeeds1, SlideSpeeds slideSpeeds2)
    {
      return !(slideSpeeds1 == slideSpeeds2);
    }
  }
}

/*
 * Holds an in and an out timeout as ints in a serializable data contract with value equality.
 * Equals checks both fields, the operators defer to it after reference and null checks, and
 * GetHashCode XORs the two ints.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Slide
{
  using System;
  using System.Runtime.Serialization;

  [DataContract(Name = "SlideTimeouts", Namespace = "http://schemas.example/saturn/common/slide")]
  public class SlideTimeouts
  {
    public SlideTimeouts(int inTimeout, int outTimeout)
    {
      this.InTimeout = inTimeout;
      this.OutTimeout = outTimeout;
    }

    [DataMember]
    public int InTimeout { get; set; }

    [DataMember]
    public int OutTimeout { get; set; }

    public override bool Equals(object obj)
    {
      SlideTimeouts other = obj as SlideTimeouts;

      if (null == other)
      {
        return false;
      }

      if (other.InTimeout != this.InTimeout)
      {
        return false;
      }

      if (other.OutTimeout != this.OutTimeout)
      {
        return false;
      }

      return true;
    }

    public override int GetHashCode()
    {
      // For example, 10 ^ 3 = 9. Swapped values give the same hash, which Equals still tells
      // apart.
      return this.InTimeout ^ this.OutTimeout;
    }

    public static bool operator ==(SlideTimeouts slideTimeouts1, SlideTimeouts slideTimeouts2)
    {
      // This catches the same instance and the case where both sides are null.
      if (ReferenceEquals(slideTimeouts1, slideTimeouts2))
      {
        return true;
      }

      if (ReferenceEquals(slideTimeouts1, null) || ReferenceEquals(slideTimeouts2, null))
      {
        return false;
      }

      return slideTimeouts1.Equals(slideTimeouts2);
    }

    public static bool operator !=(SlideTimeouts slideTimeouts1, SlideTimeouts slideTimeouts2)
    {
      // Defined through == so the two operators cannot disagree.
      return !(slideTimeouts1 == slideTimeouts2);
    }
  }
}

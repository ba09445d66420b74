namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Operation
{
  using System;
  using System.Runtime.Serialization;

  [DataContract(Name = "PIDConfiguration", Namespace = "http://schemas.example/saturn/common/operation")]
  public class PIDConfiguration
  {
    public PIDConfiguration(ushort p, ushort i, ushort d)
    {
      this.P = p;
      this.I = i;
      this.D = d;
    }

    [DataMember]
    public ushort D { get; set; }

    [DataMember]
    public ushort I { get; set; }

    [DataMember]
    public ushort P { get; set; }

    public override bool Equals(object obj)
    {
      PIDConfiguration other = obj as PIDConfiguration;

      // This goes through the overloaded == below, which settles null by ReferenceEquals before
      // calling Equals, so there is no recursion.
      if (null == other)
      {
        return false;
      }

      if (other.D != this.D)
      {
        return false;
      }

      if (other.I != this.I)
      {
        return false;
      }

      if (other.P != this.P)
      {
        return false;
      }

      return true;
    }

    public override int GetHashCode()
    {
      // The ushorts widen to int: P fills the upper 16 bits and P^I^D the lower, e.g. P=2, I=3,
      // D=1 gives 131072 | 0 = 131072.
      return (this.P << 16) | (this.P ^ this.I ^ this.D);
    }

    public static bool operator ==(PIDConfiguration pidConfiguration1, PIDConfiguration pidConfiguration2)
    {
      if (ReferenceEquals(pidConfiguration1, pidConfiguration2))
      {
        return true;
      }

      // Exactly one side is null here, and Equals is never called on a null left operand.
      if (ReferenceEquals(pidConfiguration1, null) || ReferenceEquals(pidConfiguration2, null))
      {
        return false;
      }

      return pidConfiguration1.Equals(pidConfiguration2);
    }

    public static bool operator !=(PIDConfiguration pidConfiguration1, PIDConfiguration pidConfiguration2)
    {
      return !(pidConfiguration1 == pidConfiguration2);
    }
  }
}

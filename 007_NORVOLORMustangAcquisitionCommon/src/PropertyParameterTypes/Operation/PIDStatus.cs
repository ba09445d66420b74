/*
 * Carries three unsigned 16-bit readings, SP, PV and CV, as a serializable data contract compared
 * by value. It follows the same scheme as the other types here: field-by-field Equals, operators
 * that handle references and nulls first, and a hash built from the compared fields.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Operation
{
  using System;
  using System.Runtime.Serialization;

  [DataContract(Name = "PIDStatus", Namespace = "http://schemas.example/saturn/common/operation")]
  public class PIDStatus
  {
    public PIDStatus(ushort sp, ushort pv, ushort cv)
    {
      this.SP = sp;
      this.PV = pv;
      this.CV = cv;
    }

    [DataMember]
    public ushort CV { get; set; }

    [DataMember]
    public ushort PV { get; set; }

    [DataMember]
    public ushort SP { get; set; }

    public override bool Equals(object obj)
    {
      PIDStatus other = obj as PIDStatus;

      // A null or non-PIDStatus argument becomes null through the cast and is never equal.
      if (null == other)
      {
        return false;
      }

      if (other.CV != this.CV)
      {
        return false;
      }

      if (other.PV != this.PV)
      {
        return false;
      }

      if (other.SP != this.SP)
      {
        return false;
      }

      return true;
    }

    public override int GetHashCode()
    {
      // For example, SP=10, PV=4, CV=6 gives 10<<16 = 655360 in the upper half and 10^4^6 = 8 in
      // the lower half, so the hash is 655368.
      return (this.SP << 16) | (this.SP ^ this.PV ^ this.CV);
    }

    public static bool operator ==(PIDStatus pidStatus1, PIDStatus pidStatus2)
    {
      // Two nulls count as equal here.
      if (ReferenceEquals(pidStatus1, pidStatus2))
      {
        return true;
      }

      if (ReferenceEquals(pidStatus1, null) || ReferenceEquals(pidStatus2, null))
      {
        return false;
      }

      return pidStatus1.Equals(pidStatus2);
    }

    public static bool operator !=(PIDStatus pidStatus1, PIDStatus pidStatus2)
    {
      return !(pidStatus1 == pidStatus2);
    }
  }
}

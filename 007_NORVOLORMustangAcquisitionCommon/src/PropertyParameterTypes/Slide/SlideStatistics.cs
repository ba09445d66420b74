/*
 * Counts in and out operations as unsigned integers in a serializable data contract with readable
 * text output. It does not override equality, so instances compare by reference.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Slide
{
  using System.Globalization;
  using System.Runtime.Serialization;

  [DataContract(Name = "SlideStatistics", Namespace = "http://schemas.example/saturn/common/slide")]
  public class SlideStatistics
  {
    /// <summary>
    /// Leaves both counts at 0.
    /// </summary>
    public SlideStatistics()
    {
    }

    public SlideStatistics(uint inOperations, uint outOperations)
    {
      this.InOperations = inOperations;
      this.OutOperations = outOperations;
    }

    [DataMember]
    public uint InOperations { get; set; }

    [DataMember]
    public uint OutOperations { get; set; }

    public override string ToString()
    {
      // The invariant culture keeps the text the same on every machine, e.g. "In operations: 3,
      // Out operations: 5".
      return string.Format(CultureInfo.InvariantCulture, "In operations: {0}, Out operations: {1}", this.InOperations, this.OutOperations);
    }
  }
}

/*
 * Stores one channel's strobe measurement as a serializable data contract. It holds the raw
 * integer data, wrapped read-only, the peaking time, and summary figures (average channel, FWHM,
 * RMS noise, position, total count and triggered-noise count) as supplied by the caller. Nothing
 * is derived here, so the summary values are never checked against Data.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
  using System.Collections.ObjectModel;
  using System.Runtime.Serialization;

  /// <summary>
  /// Single Channel Strobe Measurement Result
  /// </summary>
  [DataContract(
    Name = "EdStrobeMeasurement",
    Namespace = "http://schemas.example/saturn/common/functionaltest")]
  public class EdStrobeMeasurement
  {
    public EdStrobeMeasurement(
      byte channelIndex,
      double peakingTime_us,
      int[] data,
      double averageChannel,
      double fwhm,
      double noiseRMS,
      double position,
      uint totalCount,
      uint triggeredNoiseCounts)
    {
      this.ChannelIndex = channelIndex;
      this.PeakingTime_us = peakingTime_us;
      // The wrapper does not copy the array, so the caller's later writes show through Data, and a
      // null array throws ArgumentNullException.
      this.Data = new ReadOnlyCollection<int>(data);
      this.AverageChannel = averageChannel;
      this.FWHM = fwhm;
      this.NoiseRMS = noiseRMS;
      this.Position = position;
      this.TotalCount = totalCount;
      this.TriggeredNoiseCounts = triggeredNoiseCounts;
    }

    [DataMember]
    public double AverageChannel { get; private set; }

    [DataMember]
    public byte ChannelIndex { get; private set; }

    [DataMember]
    public ReadOnlyCollection<int> Data { get; private set; }

    [DataMember]
    public double FWHM { get; private set; }

    [DataMember]
    public double NoiseRMS { get; private set; }

    /// <summary>
    /// Peaking Time of the Measurement
    /// </summary>
    [DataMember]
    public double PeakingTime_us { get; private set; }

    [DataMember]
    public double Position { get; private set; }

    [DataMember]
    public uint TotalCount { get; private set; }

    [DataMember]
    public uint TriggeredNoiseCounts { get; private set; }
  }
}

/*
 * Immutable snapshot of ED monitoring readings (dead times, rates, and measured live and real
 * times) passed as a serializable data contract.
 */
using System;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed
{
  [Serializable]
  [DataContract(Name = "EdMonitorData", Namespace = "http://norvolor.oxford.instruments.com/saturn/common/ed")]
  public class EdMonitorData
  {
    /// <summary>
    /// All eight arguments are positional doubles, so the compiler cannot catch two swapped values.
    /// The parameter order matches the assignments below.
    /// </summary>
    public EdMonitorData(Double deadtime_Ed, Double deadtime_System, Double inputRate_cps, Double measuredLivetime_s, Double measuredRealtime_s, Double noiseSampleRate_sps,
      Double outputRate_cps, Double restoreRate_rps)
    {
      this.Deadtime_Ed = deadtime_Ed;
      this.Deadtime_System = deadtime_System;
      this.InputRate_cps = inputRate_cps;
      this.MeasuredLivetime_s = measuredLivetime_s;
      this.MeasuredRealtime_s = measuredRealtime_s;
      this.NoiseSampleRate_sps = noiseSampleRate_sps;
      this.OutputRate_cps = outputRate_cps;
      this.RestoreRate_rps = restoreRate_rps;
    }

    /// <summary>
    /// Private setters keep the values fixed for callers. DataMember on each property still lets
    /// the DataContract serializer fill them during deserialization.
    /// </summary>
    [DataMember]
    public Double Deadtime_Ed { get; private set; }

    [DataMember]
    public Double Deadtime_System { get; private set; }
    
    [DataMember]
    public Double InputRate_cps { get; private set; }

    [DataMember]
    public Double MeasuredLivetime_s { get; private set; }

    [DataMember]
    public Double MeasuredRealtime_s { get; private set; }

    [DataMember]
    public Double NoiseSampleRate_sps { get; private set; }

    [DataMember]
    public Double OutputRate_cps { get; private set; }

    [DataMember]
    public Double RestoreRate_rps { get; private set; }
  }
}

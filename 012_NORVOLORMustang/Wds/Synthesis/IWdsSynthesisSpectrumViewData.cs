using NORVOLOR.Mustang.Data.Ed;

namespace NORVOLOR.Mustang.Wds.Synthesis
{
    /// <summary>
    /// A WDS spectrum synthesised from scans, whose channels are binned from its high-energy end.
    /// </summary>
    public interface IWdsSynthesisSpectrumViewData : IVariableChannelSpectrumViewData
    {
    }
}

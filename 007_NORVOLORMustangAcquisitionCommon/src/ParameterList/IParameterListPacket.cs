/*
 * Contract for a packet wrapping a parameter list, with a settable repeated-pass count.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ParameterList
{
    public interface IParameterListPacket
    {
        int Count { get; }
        uint NumberOfRepeatedPasses { get; set; }
        IParameterList ParameterList { get; }
    }
}

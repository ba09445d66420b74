/*
 * Contract for one parameter-list entry, exposing only an unsigned 32-bit value.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ParameterList
{
    public interface IParameterListItem
    {

        uint Value { get; }
    }
}

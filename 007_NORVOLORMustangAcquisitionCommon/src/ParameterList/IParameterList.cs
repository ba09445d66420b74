/*
 * Contract for a parameter list that can be frozen, exposes its items read-only and converts to a
 * byte array.
 */
using System.Collections.ObjectModel;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ParameterList
{
    public interface IParameterList
    {
        int Count { get; }
        void Freeze();
        bool IsBinary { get; }
        ReadOnlyCollection<IParameterListItem> Parameters { get; }
        byte[] ToByteArray();
    }
}

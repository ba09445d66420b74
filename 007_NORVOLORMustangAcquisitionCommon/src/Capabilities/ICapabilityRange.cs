/*
 * A capability with a lower and an upper bound of a comparable type and a test for whether a value
 * falls in that range.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
    using System;

    public interface ICapabilityRange<T>: ICapability where T: IComparable
    {
        T Min { get; }
        T Max { get; }
        bool Contains(T value);
    }
}

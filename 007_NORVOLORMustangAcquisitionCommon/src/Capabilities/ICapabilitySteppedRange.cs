using System;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
	/// <summary>
	/// The interface definition for a component capability that has a maximum and minimum value
	/// Inherits from ICapability, a component capability type has two states: Unknown and Ready
	/// </summary>
	/// <typeparam name="T">The data type of the capability</typeparam>
	public interface ICapabilitySteppedRange<T> : ICapability
		where T : System.IComparable
	{
		/// <summary>
		/// Returns true if a supplied value is within the capability range, false if not.
		/// </summary>
		bool Contains(T value);
		byte DecimalPlaces { get; }
		T Max { get; }
		T Min { get; }
		T Step { get; }
	}
}

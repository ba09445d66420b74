using System.Collections;
using System.Collections.Generic;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
	/// <summary>
	/// This interface defines a capability for a component which can return a list of valid values from a set
	/// </summary>
	/// <typeparam name="T">The type of value which can be returned by the capability</typeparam>
	public interface ICapabilityList<T> : ICapability
	{
		/// <summary>
		/// An indexer to allow access to the collection of values for the capability
		/// </summary>
		T this[int i] { get; set; }
		/// <summary>
		/// Returns a read-only collection of values
		/// </summary>
		IEnumerable Values { get; }
		/// <summary>
		/// Returns the number of values in the list. Returns zero if empty.
		/// </summary>
		int Count { get; }
		/// <summary>
		/// Add an item to the capability list
		/// </summary>
		void Add(T item);
		/// <summary>
		/// Add a collection of items to the capability list
		/// </summary>
		void AddRange(IEnumerable<T> collection);
		/// <summary>
		/// Return a read-only collection of valid values
		/// </summary>
		IEnumerable<T> AsEnumerable();
		/// <summary>
		/// Returns true if the supplied value is in the collection of valid values
		/// </summary>
		bool Contains(T item);
		List<T>.Enumerator GetEnumerator();
	}
}

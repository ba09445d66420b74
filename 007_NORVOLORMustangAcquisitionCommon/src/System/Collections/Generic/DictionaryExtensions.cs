/*
 * Copies each pair into the target with Add, so with a Dictionary target a duplicate key throws
 * after the earlier pairs have been added.
 */
namespace System.Collections.Generic
{
	public static class DictionaryExtensions
	{
		public static void AddAll<TKey, TValue>(this IDictionary<TKey, TValue> existingItems, IDictionary<TKey, TValue> newItems)
		{
			foreach (var item in newItems)
			{
				existingItems.Add(item);
			}
		}
	}
}

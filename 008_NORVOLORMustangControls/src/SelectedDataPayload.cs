/*
 * Carries the items of a selection change together with whether it adds to the current selection
 * and whether it removes from it. A null list is rejected with ArgumentNullException, while an
 * empty list is accepted.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace NORVOLOR.Mustang.Controls
{
	[ImmutableObject(true)]
	public class SelectedDataPayload
	{
		public SelectedDataPayload( IList items, bool isMultiSelecting, bool isDeselecting )
		{
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}

			Items = items;
			IsMultiSelecting = isMultiSelecting;
			IsDeselecting = isDeselecting;
		}

		public IList Items { get; private set; }
		public bool IsMultiSelecting { get; private set; }
		public bool IsDeselecting { get; private set; }
	}
}

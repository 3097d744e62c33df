/*
 * Orders items by the text of one property, for sorting grid rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace AddressBook.TableEditor {
	public class PropertyComparer<T> : IComparer<T> {
		public readonly ListSortDirection direction;
		public readonly PropertyDescriptor prop;

		public PropertyComparer(PropertyDescriptor prop, ListSortDirection direction) {
			this.prop = prop;
			this.direction = direction;
		}

		public int Compare(T x, T y) {
			// Descending swaps x and y instead of negating; nulls sort first ascending, else
			// ToString texts compare, so "10" precedes "9".
			object a = prop.GetValue(direction == ListSortDirection.Ascending ? x : y);
			object b = prop.GetValue(direction == ListSortDirection.Ascending ? y : x);
			if (object.ReferenceEquals(a, b))
				return 0;
			if (a == null)
				return -1;
			if (b == null)
				return 1;

			return a.ToString().CompareTo(b.ToString());
		}
	}
}

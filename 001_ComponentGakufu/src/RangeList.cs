/*
 * Stores values that take effect from a start position onward, kept sorted by start. Get scans
 * from the end for the last entry that starts at or before the index. With entries at 0 and 8,
 * index 5 gives the first value, and 8 or later gives the second.
 */
#region Imported Namespaces

using System;
using System.Collections.Generic;

#endregion

namespace Component_Gakufu
{
	public class RangeList<TV, TI> where TI : IComparable
	{
		private readonly List<RangeValue> elements = new List<RangeValue>();

		public List<RangeValue> Elements { get { return elements; } }

		public void Add(TV value, TI startIndex)
		{
			var e = new RangeValue
			{
				Value = value, Start = startIndex
			};
			elements.Add(e);
			// The whole list is re-sorted on every add, and List.Sort isn't stable, so entries
			// with equal starts may come in either order.
			elements.Sort((a, b) => a.Start.CompareTo(b.Start));
		}

		public TV First()
		{
			if (elements.Count == 0)
			{
				return default(TV);
			}

			return elements[0].Value;
		}

		public TV Get(TI index)
		{
			for (var i = elements.Count - 1; i >= 0; i--)
			{
				if (index.CompareTo(elements[i].Start) >= 0)
				{
					return elements[i].Value;
				}
			}

			// Reached when the list is empty or the index is before the first start.
			return default(TV);
		}

		public TV Last()
		{
			if (elements.Count == 0)
			{
				return default(TV);
			}

			return elements[elements.Count - 1].Value;
		}

		public class RangeValue
		{
			public TI Start;
			public TV Value;
		}
	}
}

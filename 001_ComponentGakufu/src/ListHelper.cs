/*
 * Extension that scans a list assumed ascending and returns the first position whose element
 * compares greater than or equal to the value, flagging an exact match.
 */
#region Imported Namespaces

using System;
using System.Collections.Generic;

#endregion

namespace Component_Gakufu
{
	public static class ListHelper
	{
		public static int IndexForSortedInsert<T1, T2>(this IList<T1> list, T2 value, out bool alreadyExists)
			where T1 : IComparable<T2>
		{
			var count = list.Count;
			for (var i = 0; i < count; i++)
			{
				var result = list[i].CompareTo(value);
				if (result >= 0)
				{
					alreadyExists = result == 0;
					return i;
				}
			}
			alreadyExists = false;
			// Reached when every element is smaller, and also for an empty list, so the value
			// belongs at the end.
			return count;
		}
	}
}

/*
 * Maps each key to a list of values. Add creates a key's list on its first value and appends after
 * that, and enumeration yields every key with its whole list.
 */
#region Imported Namespaces

using System.Collections;
using System.Collections.Generic;

#endregion

namespace Component_Gakufu
{
	public class MultiDictionary<TKey, TValue>: IEnumerable<KeyValuePair<TKey, List<TValue>>>
	{
		private readonly Dictionary<TKey, List<TValue>> dictionary = new Dictionary<TKey, List<TValue>>();

		public void Add(TKey key, TValue value)
		{
			List<TValue> list;
			if (!dictionary.TryGetValue(key, out list))
			{
				list = new List<TValue>();
				dictionary.Add(key, list);
			}
			list.Add(value);
		}


		public IEnumerator<KeyValuePair<TKey, List<TValue>>> GetEnumerator()
		{
			return dictionary.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}

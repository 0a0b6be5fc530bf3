// Stand-in for the EnhancedScroller plug-in: the small list type of namespace EnhancedUI.
using System.Collections.Generic;

namespace EnhancedUI
{
	public class SmallList<T>
	{
		private readonly List<T> items = new List<T>();

		public int Count
		{
			get { return items.Count; }
		}

		public T this[int i]
		{
			get { return items[i]; }
			set { items[i] = value; }
		}

		public void Add(T item)
		{
			items.Add(item);
		}

		public void Clear()
		{
			items.Clear();
		}
	}
}

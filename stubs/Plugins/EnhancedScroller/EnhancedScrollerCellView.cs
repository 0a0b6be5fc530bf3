// Stand-in for the EnhancedScroller plug-in: the base of a cell the scroller shows and recycles.
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
	public class EnhancedScrollerCellView : MonoBehaviour
	{
		public string cellIdentifier;

		public virtual void RefreshCellView()
		{
		}
	}
}

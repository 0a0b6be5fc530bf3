// Stand-in for the EnhancedScroller plug-in: a list that asks its delegate for the number of cells, their
// sizes and their views, keeps the views under its content object and recycles them by cell identifier.
// It makes every cell at once (no virtualization) and lays nothing out.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
	public delegate void CellViewWillRecycleDelegate(EnhancedScrollerCellView cellView);

	public class EnhancedScroller : MonoBehaviour
	{
		public enum ScrollDirectionEnum
		{
			ScrollDirectionVertical,
			ScrollDirectionHorizontal
		}

		public ScrollDirectionEnum scrollDirection;
		public float spacing;
		public RectOffset padding = new RectOffset();
		public CellViewWillRecycleDelegate cellViewWillRecycle;

		private readonly List<EnhancedScrollerCellView> activeCells = new List<EnhancedScrollerCellView>();
		private readonly List<EnhancedScrollerCellView> recycledCells = new List<EnhancedScrollerCellView>();
		private Transform container;
		private float scrollPosition;
		private float contentSize;

		public IEnhancedScrollerDelegate Delegate { get; set; }

		public float ScrollRectSize
		{
			get
			{
				RectTransform rectTransform = transform as RectTransform;
				if (rectTransform == null)
					return 0;
				return scrollDirection == ScrollDirectionEnum.ScrollDirectionVertical ? rectTransform.rect.height : rectTransform.rect.width;
			}
		}

		public float ScrollPosition
		{
			get { return scrollPosition; }
			set { scrollPosition = Math.Max(0, Math.Min(value, contentSize - ScrollRectSize)); }
		}

		private Transform Container
		{
			get
			{
				if (container == null)
				{
					container = new GameObject("Container", typeof(RectTransform)).transform;
					container.SetParent(transform, false);
				}
				return container;
			}
		}

		private void Awake()
		{
			_ = Container;
		}

		public void ReloadData()
		{
			ForceRecycleAllCells();
			scrollPosition = 0;
			contentSize = 0;
			if (Delegate == null)
				return;
			bool vertical = scrollDirection == ScrollDirectionEnum.ScrollDirectionVertical;
			contentSize = vertical ? padding.top + padding.bottom : padding.left + padding.right;
			int count = Delegate.GetNumberOfCells(this);
			for (int i = 0; i < count; i++)
			{
				contentSize += Delegate.GetCellViewSize(this, i) + (i > 0 ? spacing : 0);
				EnhancedScrollerCellView cellView = Delegate.GetCellView(this, i, i);
				cellView.transform.SetParent(Container, false);
				cellView.gameObject.SetActive(true);
				activeCells.Add(cellView);
			}
		}

		public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
		{
			EnhancedScrollerCellView cellView = recycledCells.Find(c => c.cellIdentifier == cellPrefab.cellIdentifier && c.GetType() == cellPrefab.GetType());
			if (cellView != null)
				recycledCells.Remove(cellView);
			else
				cellView = Instantiate(cellPrefab.gameObject, Container).GetComponent<EnhancedScrollerCellView>();
			cellView.gameObject.SetActive(true);
			return cellView;
		}

		public void RefreshActiveCellViews()
		{
			foreach (EnhancedScrollerCellView cellView in activeCells)
				cellView.RefreshCellView();
		}

		public void ForceRecycleAllCells()
		{
			foreach (EnhancedScrollerCellView cellView in activeCells)
			{
				if (cellViewWillRecycle != null)
					cellViewWillRecycle(cellView);
				cellView.gameObject.SetActive(false);
				recycledCells.Add(cellView);
			}
			activeCells.Clear();
		}
	}
}

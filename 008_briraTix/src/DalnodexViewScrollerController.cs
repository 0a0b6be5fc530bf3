/*
 * Feeds a list of display data to an EnhancedScroller as its delegate, sizing and building each
 * cell through DisplayObjectCreator and tracking the cells currently shown. SetCurrentListOfData
 * swaps in the data list and then either reloads every cell or refreshes the visible ones. The
 * scroller then calls back GetNumberOfCells, GetCellViewSize and GetCellView. Recycled cells are
 * dropped from CurrentDisplayObjects and cleared through CellWillRecycle. Listeners hear when a
 * cell starts displaying and when a cell edits its own data.
 */
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DalnodexViewScrollerController : MonoBehaviour, IEnhancedScrollerDelegate
{
	public enum UpdateMode
	{
		LOAD,
		REFRESH
	}

	public Action<DisplayObject> OnObjectStartedDisplaying;
	public Action<DisplayObject> OnObjectWillRecycle;
	public Action<DisplayObjectData> OnChangedDisplayData;

	public EnhancedScroller scroller;
	// Group that keeps track of data for current search
	private SmallList<DisplayObjectData> listOfCurrentDisplayDatas = new SmallList<DisplayObjectData>();
	// List that keeps track of cells being displayed
	public List<DisplayObject> CurrentDisplayObjects = new List<DisplayObject>();
	/// <summary>
	/// Scroll rect size captured the first time an "Empty" group row is sized while the size is
	/// nonzero; every later sizing reuses it.
	/// </summary>
	private float initialTotalScrollHeight;

	private void Start ()
	{
		scroller.Delegate = this;
		scroller.cellViewWillRecycle = CellWillRecycle;
	}

	public void CellWillRecycle(EnhancedScrollerCellView cellView)
	{
		// Every recycled cell must be a DisplayObject, or the cast throws; its data is cleared
		// whether or not it was tracked.
		if (CurrentDisplayObjects.Contains((DisplayObject)cellView))
			CurrentDisplayObjects.Remove((DisplayObject)cellView);

		((DisplayObject)cellView).ClearData();
	}

	/// <summary>
	/// Use this instead of Clear when you'll later use the same scrollerController instance to display a
	/// new list of displayData to avoid errors when adding Unity events
	/// </summary>
	public void ForceRecycle()
	{
		scroller.ForceRecycleAllCells();
		CurrentDisplayObjects.Clear();
	}

	public void SetPosition(float startPosition)
	{
		scroller.ScrollPosition = startPosition;
		// Rebuilding immediately makes the layout reflect the new position within the same frame.
		LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
	}

	public float GetPosition()
	{
		return scroller.ScrollPosition;
	}

	public void ResetScrollPosition()
	{
		scroller.ScrollPosition = 0;
	}

	public void ResizeScroller(float previousPosition)
	{
		scroller.ReloadData();
		scroller.ScrollPosition = previousPosition;
		scroller.ReloadData();
		scroller.ScrollPosition = previousPosition;
	}

	public void SetCurrentListOfData(SmallList<DisplayObjectData> listObjectData, UpdateMode updateMode = UpdateMode.LOAD, bool keepPosition = true)
	{
		// The delegate and recycle hook are assigned again here, so a list can be shown even if
		// this runs before Start.
		scroller.Delegate = this;
		scroller.cellViewWillRecycle = CellWillRecycle;
		// LOAD drops all tracked cells because every cell gets rebuilt; REFRESH keeps them because
		// only the visible cells are updated in place.
		if (updateMode == UpdateMode.LOAD)
			CurrentDisplayObjects.Clear();
		// The caller's list is kept by reference, so later edits to it show up on the next reload
		// or refresh.
		listOfCurrentDisplayDatas = listObjectData;

		float currentPosition = 0;
		// The saved position is reapplied only in LOAD; with keepPosition false, a LOAD scrolls
		// back to 0.
		if (keepPosition)
		{
			currentPosition = scroller.ScrollPosition;
		}

		switch (updateMode)
		{
			case UpdateMode.LOAD:
				scroller.ReloadData();
				scroller.ScrollPosition = currentPosition;
				break;

			case UpdateMode.REFRESH:
				scroller.RefreshActiveCellViews();
				break;
		}

		LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
	}

	public void ResetHorizontalScrollsPosition()
	{
		// Nested scrollers are looked up under the scroller's first child, so it needs at least
		// one child; GetComponentsInChildren also returns a controller on that child itself.
		Transform horizontalScrollerGroup = scroller.transform.GetChild(0);
		var horizontalScrollers = horizontalScrollerGroup.GetComponentsInChildren<DalnodexViewScrollerController>();
		for (int i = 0; i < horizontalScrollers.Length; i++)
		{
			horizontalScrollers[i].ResetScrollPosition();
		}
	}

	#region EnhancedScrollerDelegate
	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		return listOfCurrentDisplayDatas.Count;
	}

	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
		// Vertical lists size each row by height, horizontal lists by width.
		if (scroller.scrollDirection == EnhancedScroller.ScrollDirectionEnum.ScrollDirectionVertical)
		{
			// A row whose parent group ID contains "Empty" fills the space left below the other
			// rows. Example: scroll size 1000, rows totalling 600, padding 10 top and 10 bottom
			// gives 1000 − 600 + 20 + 95 = 515. If the rows total 1000 or more, it gets 0.
			if (listOfCurrentDisplayDatas[dataIndex].ParentGroup.ID.Contains("Empty"))
			{
				if (initialTotalScrollHeight == 0)
				{
					initialTotalScrollHeight = scroller.ScrollRectSize;
				}

				var totalHeight = GetTotalGroupHeight();

				float newWidthEmptyHeader = initialTotalScrollHeight - totalHeight + scroller.padding.bottom + scroller.padding.top + 95;

				return initialTotalScrollHeight > totalHeight ? newWidthEmptyHeader : 0;				
			}
			else
			{
				return DisplayObjectCreator.GetElementHeight(listOfCurrentDisplayDatas[dataIndex].DisplayType, listOfCurrentDisplayDatas[dataIndex].ObjectData);
			} 
		}
		else
		{
			return DisplayObjectCreator.GetElementWidth(listOfCurrentDisplayDatas[dataIndex].DisplayType, listOfCurrentDisplayDatas[dataIndex].ObjectData);
		}
	}

	private float GetTotalGroupHeight()
	{
		// Sums every row's element height plus the spacing between rows, including the "Empty" row
		// itself; three 100-high rows with spacing 10 give 320. Null entries add no height but
		// still get spacing before them.
		float totalCalculatedHeight = 0;
		for (int i = 0; i < listOfCurrentDisplayDatas.Count; i++)
		{
			DisplayObjectData displayData = listOfCurrentDisplayDatas[i];
			if (i > 0)
			{
				totalCalculatedHeight += scroller.spacing;
			}

			if (displayData != null)
			{
				totalCalculatedHeight += DisplayObjectCreator.GetElementHeight(displayData.DisplayType, displayData.ObjectData);
			}
		}
		return totalCalculatedHeight;
	}

	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		// The prefab is chosen from the display type and object data, and the cast assumes the
		// returned view is a DisplayObject.
		var cellView = scroller.GetCellView(DisplayObjectCreator.GetPrefab(listOfCurrentDisplayDatas[dataIndex].DisplayType, listOfCurrentDisplayDatas[dataIndex].ObjectData)) as DisplayObject;

		if (cellView is CustomDisplay)
		{
			// For a CustomDisplay, the cell view itself becomes the row's object data.
			listOfCurrentDisplayDatas[dataIndex].ObjectData = (CustomDisplay)cellView;
		}

		// The lambda captures dataIndex, so edits made by the cell are written back into that row
		// and then forwarded through OnChangedDisplayData.
		cellView.onDisplayDataChanged = (changedData) => {
			listOfCurrentDisplayDatas[dataIndex].ObjectData = changedData;
			if (OnChangedDisplayData != null)
			{
				OnChangedDisplayData(listOfCurrentDisplayDatas[dataIndex]);
			}
		};

		cellView.SetData(listOfCurrentDisplayDatas[dataIndex]);
		// Added without a duplicate check; CellWillRecycle removes it again.
		CurrentDisplayObjects.Add(cellView);
		if (OnObjectStartedDisplaying != null)
		{
			OnObjectStartedDisplaying(cellView);
		}

		return cellView;
	}
	#endregion
}

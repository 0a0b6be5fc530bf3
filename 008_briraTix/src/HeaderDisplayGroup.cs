/*
 * Describes a titled section of the display that is shown as a header in its parent. Besides the
 * base group fields, it records the layout axis, cell size, a genre flag and the see-more button
 * text. It also keeps a SmallList of DisplayObjectData for the section's cells and a scroll
 * position.
 */
using System.Collections.Generic;
using briraTix.Dalnodex.Enum.CreationOptionsMasked;
using UnityEngine;
using System;
using EnhancedUI;


[SerializeField]
public class HeaderDisplayGroup : DisplayGroup, IDisplayData
{
    public bool IsGenreGroup;

    public AxisType DisplayAxisType;

    public SizeType DisplaySizeType;

    public float CurrentScrollPosition;

    public EnhancedUI.SmallList<DisplayObjectData> ListOfObjectDatasInDisplayHeader = new EnhancedUI.SmallList<DisplayObjectData>();

    public string ButtonText = string.Empty;

    /// <summary>
    /// Unlike the base Initialize, this leaves ParentRegion, Enabled and TextDisplayedWhenEmpty
    /// untouched. The header title starts out equal to the list name.
    /// </summary>
    public void Initialize(string parentList, string listName, int orderInDisplay = 0, AxisType axisType = AxisType.VERTICAL, SizeType sizeType = SizeType.SMALL, Action<Action<bool>> downloadAction = null, int numberOfItemsToShow = 0, bool isGenreGroup = false, string buttonText = "See More Songs")
    {
        ParentIDs = new List<string> { parentList };
        ID = listName;
        HeaderTittle = ID;
        ObjectRepresentationType = DisplayGroupRepresentationInParentType.HEADER;
        MyOrderInDisplay = orderInDisplay;
        StartNumberOfObjectsToShow = numberOfItemsToShow;
        DisplayAxisType = axisType;
        OnDownloadData = downloadAction;
        IsGenreGroup = isGenreGroup;
        ButtonText = buttonText;
        DisplaySizeType = sizeType;
    }

    public DisplayObjectType GetDisplayType()
    {
        return DisplayObjectType.HEADER;
    }

    public enum AxisType
    {
        HORIZONTAL,
        VERTICAL
    }

    public enum SizeType
    {
        SMALL,
        LARGE
    }
}

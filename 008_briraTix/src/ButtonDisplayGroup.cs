/*
 * Configures a display group that appears in its parent as a button and carries an icon sprite for
 * its minimized state. DisplayGroupButton later reads the group's ID and sprite to draw itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using EnhancedUI;


[SerializeField]
public class ButtonDisplayGroup : DisplayGroup, IDisplayData
{
    public Sprite IconSprite;

    /// <summary>
    /// Stores a single parent ID and starts the header title equal to the ID. Unlike the base
    /// Initialize, it leaves Enabled and ParentRegion at their current values.
    /// </summary>
    public void Initialize(string parentList, string listName, int orderInDisplay = 0, Sprite iconWhenMinimized = null, Action<Action<bool>> downloadAction = null, int numberOfItemsToShow = 0, string textDisplayedWhenEmpty = null)
    {
        ParentIDs = new List<string> { parentList };
        ID = listName;
        HeaderTittle = ID;
        ObjectRepresentationType = DisplayGroupRepresentationInParentType.BUTTON;
        MyOrderInDisplay = orderInDisplay;
        StartNumberOfObjectsToShow = numberOfItemsToShow;
        OnDownloadData = downloadAction;
        IconSprite = iconWhenMinimized;
        TextDisplayedWhenEmpty = textDisplayedWhenEmpty;

    }

    public DisplayObjectType GetDisplayType()
    {
        return DisplayObjectType.BUTTON;
    }
}

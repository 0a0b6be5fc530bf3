using System;
using System.Collections.Generic;
using System.Linq;
using EnhancedUI;
using briraTix.Dalnodex.Enum.CreationOptionsMasked;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using UnityEngine;

/// <summary>
/// Base node of the browse tree: linked to parents through ParentIDs, holding its child items, and
/// loaded through OnDownloadData.
/// </summary>
[Serializable]
public class DisplayGroup : IDisplayData
{
    public string ID;
    public string HeaderTittle = string.Empty;
    public List<string> ParentIDs;

    public List<IDisplayData> ListOfDisplayDatas = new List<IDisplayData>();

    public bool Enabled = true;
    public bool IsSeeAllButtonVisible = true;

    public DisplayRegionType ParentRegion = DisplayRegionType.BODY;

    public Action<Action<bool>> OnDownloadData;
    public Action OnEnterGroup;
    public Action OnLeaveGroup;
    public bool DoesntReloadGroup;

    public DisplayGroupRepresentationInParentType ObjectRepresentationType;

    public int MyOrderInDisplay;

    /// <summary>
    /// "All" is the default language filter; filtering itself is done by DisplayObjectCreator.
    /// </summary>
    public string[] LanguagesToDisplay = new string[] { "All" };

    public int StartNumberOfObjectsToShow;

    public bool ShowAllObjects;

    //If we are showing it(checkbox on active group) or not(like now playing cases)
    public bool IsDisplaying;
    public bool SkipToParentGroup;

    //If this group is loopList
    public bool IsLoopList;

    //If it will reorganice after all data has been downloaded
    public bool HasDinamycSizedElements;

    public briraTix.Dalnodex.Enum.CreationOptionsMasked.CreationOptionsMaskedEnum MaskOptions;

    public CustomDisplay DisplayCustomObject;

    public DownloadState DownloadState;

    public DisplayGroupInternetMode DisplayGroupInternetMode;

    public String TextDisplayedWhenEmpty;

    public bool IsLoaded;
    public bool IsAlbumGroup;

    /// <summary>
    /// Initialize the groups with a single parent ID.
    /// </summary>
    /// <param name="parentList">The parent ID.</param>
    /// <param name="listName">The list name.</param>
    /// <param name="orderInDisplay">The order in display.</param>
    /// <param name="downloadAction">The download action.</param>
    /// <param name="numberOfItemsToShow">The number of items to show.</param>
    /// <param name="objectRepresentationType">Type of the object representation.</param>
    /// <param name="textDisplayedWhenEmpty">The text displayed when empty.</param>
    public void Initialize(string parentList, string listName, int orderInDisplay = 0, Action<Action<bool>> downloadAction = null, int numberOfItemsToShow = 0, DisplayGroupRepresentationInParentType objectRepresentationType = DisplayGroupRepresentationInParentType.HIDDEN, DisplayRegionType displayRegionType = DisplayRegionType.BODY, DisplayGroupInternetMode internetMode = DisplayGroupInternetMode.ONLINE, string textDisplayedWhenEmpty = null)
    {
        // Wraps the single parent ID in a new list and forwards every other argument unchanged.
        Initialize(new List<string> { parentList }, listName, orderInDisplay, downloadAction, numberOfItemsToShow,
            objectRepresentationType, displayRegionType, internetMode, textDisplayedWhenEmpty);
    }

    /// <summary>
    /// Initialize the groups.
    /// </summary>
    /// <param name="parentList">The parent ID.</param>
    /// <param name="listName">The list name.</param>
    /// <param name="orderInDisplay">The order in display.</param>
    /// <param name="downloadAction">The download action.</param>
    /// <param name="numberOfItemsToShow">The number of items to show.</param>
    /// <param name="objectRepresentationType">Type of the object representation.</param>
    /// <param name="textDisplayedWhenEmpty">The text displayed when empty.</param>
    public void Initialize(List<string> parentList, string listName, int orderInDisplay = 0, Action<Action<bool>> downloadAction = null, int numberOfItemsToShow = 0, DisplayGroupRepresentationInParentType objectRepresentationType = DisplayGroupRepresentationInParentType.HIDDEN, DisplayRegionType displayRegionType = DisplayRegionType.BODY, DisplayGroupInternetMode internetMode = DisplayGroupInternetMode.ONLINE, string textDisplayedWhenEmpty = null)
    {
        // The caller's list is stored as is, so later changes to it also change this group's
        // parents.
        ParentIDs = parentList;
        ID = listName;
        HeaderTittle = ID;
        ObjectRepresentationType = objectRepresentationType;
        MyOrderInDisplay = orderInDisplay;
        StartNumberOfObjectsToShow = numberOfItemsToShow;
        OnDownloadData = downloadAction;
        ParentRegion = displayRegionType;
        // The textDisplayedWhenEmpty argument is stored as the text shown when the group is empty.
        TextDisplayedWhenEmpty = textDisplayedWhenEmpty;
        DisplayGroupInternetMode = internetMode;

        // Offline-mode groups start disabled.
        Enabled = internetMode == DisplayGroupInternetMode.ONLINE;
    }

    /// <summary>
    /// Sets the data of objects in an already created in this display group. This is not asuming a filter aproach.
    /// </summary>
    /// <param name="listOfObjectsToAdd">The list of objects to add.</param>
    public void SetDataOfObjectsInList(List<IDisplayData> listOfObjectsToAdd)
    {
        // Replaces the list with a new one rather than clearing it, so a reference held elsewhere
        // to the old list keeps the old items.
        ListOfDisplayDatas = new List<IDisplayData>();

        foreach (var obj in listOfObjectsToAdd)
        {
            ListOfDisplayDatas.Add(obj);
        }
    }

    /// <summary>
    /// Adds a new record object to this group
    /// </summary>
    /// <param name="listOfObjectsToAdd">The list of objects to add.</param>
    public void AddNewObjectsDataInList(List<IDisplayData> listOfObjectsToAdd, bool avoidDuplicates = true)
    {
        foreach (var objToAdd in listOfObjectsToAdd)
        {
            if (ListOfDisplayDatas.Contains(objToAdd) && avoidDuplicates)
            {
                continue;
            }

            ListOfDisplayDatas.Add(objToAdd);
        }
    }

    /// <summary>
    /// Get a list with the current attributes filter
    /// </summary>
    /// <returns>The list with the setting filter</returns>
    public List<IDisplayData> GetFilteredListOfDatasByLanguageAndSearchTerm(string seachTerm= "")
    {
        return ListOfDisplayDatas.Where(display => !DisplayObjectCreator.IsFilteredByLanguageOrSearch(this, display, LanguagesToDisplay, seachTerm)
        ).ToList();
    }

    public void HandleCompletedSong(UserSong song)
    {
        if (ListOfDisplayDatas == null || ListOfDisplayDatas.Count == 0)
            return;

        // IndexOf uses the item's Equals, so the match may be a different instance equal to song;
        // the flag is set on the stored one.
        int index = ListOfDisplayDatas.IndexOf(song);
        if (index >= 0)
        {
            UserSong listSong = ListOfDisplayDatas[index] as UserSong;
            if (listSong != null) listSong.isCompleted = true;
        }
    }

    public void HandleNewFavoriteChange(UserSong newFavoriteSong, bool forceAddToList = false)
    {
        // For an empty list with forceAddToList, the song is added and the method then goes on;
        // the lookup below finds it and copies its own flag onto itself.
        if (ListOfDisplayDatas == null || ListOfDisplayDatas.Count == 0)
        {
            if (forceAddToList)
            {
                AddNewObjectsDataInList(new List<IDisplayData> { newFavoriteSong });
            }
            else
            {
                return;
            }

        }
        

        int index = ListOfDisplayDatas.IndexOf(newFavoriteSong);
        if (index >= 0)
        {
            UserSong listSong = ListOfDisplayDatas[index] as UserSong;
            // The entry is updated only when the song names also match, not just when Equals
            // matches.
            if (listSong != null && listSong.SongInfo.SongName == newFavoriteSong.SongInfo.SongName)
            {
                listSong.FavoriteFlag = newFavoriteSong.FavoriteFlag;
            }
        }
        else if (forceAddToList)
        {
            AddNewObjectsDataInList(new List<IDisplayData> { newFavoriteSong });
        }
    }

    public void HandleNewPurchaseChange(UserSong newPurchasedSong, bool forceAddToList = false)
    {
        if (ListOfDisplayDatas == null || ListOfDisplayDatas.Count == 0)
        {
            if (forceAddToList)
            {
                AddNewObjectsDataInList(new List<IDisplayData> { newPurchasedSong });
            }
            else
            {
                return;
            }
        }

        // Same flow as the favourite change, but the purchase date is what gets copied.
        int index = ListOfDisplayDatas.IndexOf(newPurchasedSong);
        if (index >= 0)
        {
            UserSong listSong = ListOfDisplayDatas[index] as UserSong;

             if (listSong != null && listSong.SongInfo.SongName == newPurchasedSong.SongInfo.SongName)
            {
                listSong.TransactionDate = newPurchasedSong.TransactionDate;
            }
        }
        else if (forceAddToList)
        {
            AddNewObjectsDataInList(new List<IDisplayData> { newPurchasedSong });
        }
    }

    public DisplayObjectType GetDisplayType()
    {
        return DisplayObjectType.HEADER;
    }

}

/*
 * Keeps a tree of display groups, each linked to its parents by string IDs, and turns the current
 * group and its visible children into entries for the main panel's scroller. Show hooks the
 * scroller, applies the internet state to each group's Enabled flag and opens a start group.
 * ShowListAsCurrent fires leave and enter callbacks, recycles directly built objects, picks and
 * orders the groups to show, then either builds creation data or starts download coroutines. When
 * a download calls HandleFinishedDownloadingGroupData, the list can rebuild itself. Setup must run
 * before Show, Hide or CreateGroupWithHeader, since they all use mainPanel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EnhancedUI;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;
using UnityEngine;

public class DisplayPanel : MonoBehaviour
{
	/// <summary>
	/// Folding only applies when lastCalculatedTotalDisplayElements is greater than this, so it
	/// needs 13 or more counted entries; 12 entries never fold.
	/// </summary>
	private const int MIN_ELEMENTS_IN_SCREEN_TO_ENABLE_FOLD = 12;

	public briraTix.Dalnodex.Ui.MainPanel.MainPanelState PanelType;

	/// <summary>
	/// Called by CheckIfEnterOrLeaveGroup with the new current ID. It only fires while displaying,
	/// when the ID changes from a non-empty previous ID.
	/// </summary>
	public Action<string> OnEnteringGroup;
	/// <summary>
	/// Called with the ID that is being left, before currentGroupID changes. It fires under the
	/// same conditions as OnEnteringGroup.
	/// </summary>
	public Action<string> OnLeavingGroup;

	/// <summary>
	/// Every group registered by the Create and Add methods. Lookups by ID use FirstOrDefault, so
	/// if two groups share an ID the one added first wins.
	/// </summary>
	protected List<DisplayGroup> listOfDisplayGroups = new List<DisplayGroup>();
	/// <summary>
	/// Objects built directly for the HEADER and BOTTOM regions rather than through the scroller.
	/// They are tracked here so they can be recycled per group.
	/// </summary>
	protected List<DisplayObject> listOfCurrentDisplayObjects = new List<DisplayObject>();
	/// <summary>
	/// Creation data for BODY-region entries. It is cleared and rebuilt on every displaying
	/// ShowListAsCurrent, then handed to the scroller.
	/// </summary>
	protected SmallList<DisplayObjectData> listObjectCreationData = new SmallList<DisplayObjectData>();

    /// <summary>
    /// Root group ID. Show falls back to it, the menu back button is disabled when it is current,
    /// and back at the root can prompt to quit.
    /// </summary>
    protected string mainGroupID;
	/// <summary>
	/// Set to empty by Show, so the first ShowListAsCurrent after Show fires no leave or enter
	/// callbacks.
	/// </summary>
	protected string currentGroupID;
	/// <summary>
	/// Controls whether ShowListAsCurrent builds anything, and whether the loading overlay and the
	/// enter/leave callbacks can run.
	/// </summary>
	protected bool isDisplaying;
	/// <summary>
	/// Set by DownloadGroupData and cleared when every required group of the current ID has
	/// completed. HandleChangedBlockedStatus reads it to decide whether to bring the overlay back.
	/// </summary>
	protected bool isDownloading;

	protected briraTix.Dalnodex.Ui.MainPanel mainPanel;

	/// <summary>
	/// Passed to every filter and builder call, so the element count and the generated entries use
	/// the same filtered lists.
	/// </summary>
	protected string searchTerm;
	/// <summary>
	/// Written by CalculateTotalElementsToDisplay before any group is generated.
	/// GenerateDisplayObjectsFromData compares it with the fold threshold.
	/// </summary>
	protected int lastCalculatedTotalDisplayElements;

	public virtual void Setup(briraTix.Dalnodex.Ui.MainPanel mainPanel)
	{
		this.mainPanel = mainPanel;
	}

	/// <summary>
	/// Replaces the group list with an empty one. Objects already built for the old groups are not
	/// recycled here.
	/// </summary>
	protected virtual void InitializeListOfGroups()
	{
		listOfDisplayGroups = new List<DisplayGroup>();
	}

	/// <summary>
	/// Hook run after every creation method has added its group to listOfDisplayGroups. It does
	/// nothing by default.
	/// </summary>
	public virtual void OnCreatedGroup(DisplayGroup displayGroup) 
	{
	}

	/// <summary>
	/// A hidden group is never drawn as an entry inside its parent. Its contents only appear when
	/// it is itself the current group, and always in the BODY region.
	/// </summary>
	protected DisplayGroup CreateHiddenGroup(string parentGroupID, string groupID, int orderInDisplay = 0,
		Action<Action<bool>> donwloadDataAction = null, int numberOfItemsToShow = 0)
	{
		var group = new DisplayGroup();

		group.Initialize(parentGroupID, groupID, orderInDisplay, donwloadDataAction, numberOfItemsToShow,
			DisplayGroupRepresentationInParentType.HIDDEN, DisplayRegionType.BODY);
		listOfDisplayGroups.Add(group);
		OnCreatedGroup(group);
		return group;
	}

	/// <summary>
	/// Appears in its parent as a single button entry. When it becomes current, its own contents
	/// are listed instead.
	/// </summary>
	protected ButtonDisplayGroup CreateGroupAcessedByButton(string parentGroupID, string groupID, int orderInDisplay = 0,
		Sprite iconWhenMinimized = null, Action<Action<bool>> donwloadDataAction = null, int numberOfItemsToShow = 0,
		string textToDisplay = null)
	{
		var group = new ButtonDisplayGroup();
		group.Initialize(parentGroupID, groupID, orderInDisplay, iconWhenMinimized, donwloadDataAction, numberOfItemsToShow, textToDisplay);
		listOfDisplayGroups.Add(group);
		OnCreatedGroup(group);
		return group;
	}

	protected ClassTittleDisplayGroup CreateTittleClassGroup(string parentGroupID, ClassInfo classInfo, Action<bool, string, ProducerInfo, List<ClassInfo>> donwloadAction)
	{
		var group = new ClassTittleDisplayGroup();
		group.Initialize(parentGroupID, classInfo, donwloadAction);
		listOfDisplayGroups.Add(group);
		OnCreatedGroup(group);
		return group;
	}
	
	protected ClassDisplayGroup CreateClassGroup(string parentGroupID, ClassInfo classInfo)
	{
		var group = new ClassDisplayGroup();
		group.Initialize(parentGroupID, classInfo);
		listOfDisplayGroups.Add(group);
		OnCreatedGroup(group);
		return group;
	}

	/// <summary>
	/// Header groups show an optional title entry plus their contents inside the parent list, and
	/// they download as soon as the parent is shown.
	/// </summary>
	protected HeaderDisplayGroup CreateGroupWithHeader(string parentGroupID, string groupID, int orderInDisplay = 0,
		HeaderDisplayGroup.AxisType axisType = HeaderDisplayGroup.AxisType.VERTICAL, Action<Action<bool>> donwloadDataAction = null,
		int numberOfItemsToShow = 0, bool isGenreGroup = false, bool addaptToLandScapeIfNecessary = true, string buttonText = "See More Songs")
	{
        // LARGE only when the layout is landscape and adapting is allowed. A portrait layout, or
        // addaptToLandScapeIfNecessary set to false, gives SMALL.
        HeaderDisplayGroup.SizeType sizeType = (mainPanel.layoutChooser.IsLandscapeLayout() && addaptToLandScapeIfNecessary) ? HeaderDisplayGroup.SizeType.LARGE : HeaderDisplayGroup.SizeType.SMALL;
        var group = new HeaderDisplayGroup();
		group.Initialize(parentGroupID, groupID, orderInDisplay, axisType, sizeType, donwloadDataAction, numberOfItemsToShow, isGenreGroup, buttonText);
		listOfDisplayGroups.Add(group);
		OnCreatedGroup(group);
		return group;
	}

    /// <summary>
    /// Wraps one custom object as a group that shows as a single entry in its parent. Enabled
    /// starts true only for ONLINE groups, and HandleChangedInternetStatus recomputes it later.
    /// </summary>
    protected DisplayGroup AddCustomDisplayObject(string parentGroupID, string groupID, CustomDisplay customObject,
		int orderInDisplay = 0, DisplayRegionType regionType = DisplayRegionType.BODY, DisplayGroupInternetMode displayGroupInternetMode = DisplayGroupInternetMode.ONLINE)
	{
		var group = new DisplayGroup();
		group.Initialize(parentGroupID, groupID, orderInDisplay, null, 0,
					DisplayGroupRepresentationInParentType.CUSTOM_OBJECT, regionType, displayGroupInternetMode);
		group.DisplayCustomObject = customObject;
		group.DisplayGroupInternetMode = displayGroupInternetMode;
		group.Enabled = displayGroupInternetMode == DisplayGroupInternetMode.ONLINE;
		listOfDisplayGroups.Add(group);
		OnCreatedGroup(group);
		return group;
	}

    /// <summary>
    /// Same as the single-parent overload, but ParentIDs holds several IDs, so the custom entry
    /// appears under each listed parent.
    /// </summary>
    protected DisplayGroup AddCustomDisplayObject(List<string> parentGroupIDs, string groupID, CustomDisplay customObject,
        int orderInDisplay = 0, DisplayRegionType regionType = DisplayRegionType.BODY, DisplayGroupInternetMode displayGroupInternetMode = DisplayGroupInternetMode.ONLINE)
    {
        var group = new DisplayGroup();
        group.Initialize(parentGroupIDs, groupID, orderInDisplay, null, 0,
                    DisplayGroupRepresentationInParentType.CUSTOM_OBJECT, regionType, displayGroupInternetMode);
        group.DisplayCustomObject = customObject;
        group.DisplayGroupInternetMode = displayGroupInternetMode;
        group.Enabled = displayGroupInternetMode == DisplayGroupInternetMode.ONLINE;
        listOfDisplayGroups.Add(group);
        OnCreatedGroup(group);
        return group;
    }

    /// <summary>
    /// Hook for derived panels. It does nothing by default.
    /// </summary>
    public virtual void HandleReceiveDisplayObjectDatas(OnSendDisplayResults message)
	{
	}

    public string GetMainID() {
        return this.mainGroupID;
    }
    /// <summary>
    /// The handler is removed before it is added, so calling Show twice does not subscribe it
    /// twice. Internet status is applied with reloadList false because ShowListAsCurrent follows
    /// right after; passing true would rebuild the main group first.
    /// </summary>
    public virtual void Show(string startGroupID = null)
	{
        mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying -= HandleObjectGenerated;
        mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying += HandleObjectGenerated;

        isDisplaying = true;
		currentGroupID = string.Empty;
		if (string.IsNullOrEmpty(startGroupID))
		{
			startGroupID = mainGroupID;
		}
		HandleChangedInternetStatus(DataManager.Instance.IsInternetConnected, false);
		ShowListAsCurrent(startGroupID);
	}

	/// <summary>
	/// isDisplaying is cleared first, so nothing here can rebuild the list. The current group's
	/// OnLeaveGroup still runs, but currentGroupID is left as it is until the next Show resets it.
	/// </summary>
	public virtual void Hide()
	{
		MonoBehaviourSingleton<LoadingOverlay>.Instance.Hide(mainGroupID);
		isDisplaying = false;
		RecycleDisplayObjectsInBottomAndTopOfGroupOfAllGroups();
		HandleBackFromGroup();
		mainPanel.DalnodexViewScroller.ForceRecycle();

        mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying -= HandleObjectGenerated;
    }

    /// <summary>
    /// Sets an album info entry's favorite state as it appears, using whether every track of the
    /// current group is a favorite.
    /// </summary>
    protected virtual void HandleObjectGenerated(DisplayObject display)
    {
        if (display.Data.DisplayType == DisplayObjectType.ALBUM_INFO) {
            ((AlbumInfoDisplay)display).ToogleFavorite(CheckIfAllCurrentSongDataAreFavorites());
        }
    }

    /// <summary>
    /// Looks at enabled groups that are the current group, or are non-hidden children of it. It
    /// returns false if the current group itself, or any HEADER child, has not completed its
    /// download. Button and custom-object children are not required, because they download only
    /// once entered. When everything is complete and generateGroupsOnFinished is true, it reloads
    /// the list. ShowListAsCurrent calls it with false, so the reload does not loop.
    /// </summary>
    public bool CheckIfDonwloadedAllForCurrentID(bool generateGroupsOnFinished = true)
	{
		// Same selection as groupsToDisplay in ShowListAsCurrent, but unordered.
		var groupsToCheck = listOfDisplayGroups.Where(group => ((group.ParentIDs.Contains(currentGroupID) &&
											 group.ObjectRepresentationType != DisplayGroupRepresentationInParentType.HIDDEN) || group.ID == currentGroupID) && group.Enabled);
		foreach (var group in groupsToCheck)
		{
			switch (group.ObjectRepresentationType)
			{
				case DisplayGroupRepresentationInParentType.BUTTON:
				case DisplayGroupRepresentationInParentType.HEADER:
				default:
					if ((currentGroupID == group.ID || group.ObjectRepresentationType == DisplayGroupRepresentationInParentType.HEADER) &&
					    group.DownloadState != DownloadState.COMPLETED)
					{
						return false;
					}
					break;
			}
		}

		if (generateGroupsOnFinished) 
        {
            ReloadCurrentList(DisplayLoadType.RELOAD);
        }
        return true;
	}

	/// <summary>
	/// iD must match a registered group; the first match receives the data and is marked COMPLETED.
	/// A reload is only requested when the group is the current button or hidden group, or a header
	/// being shown itself or under a shown parent. Even then it happens only after all required
	/// groups complete. For example, with two header children, the first finish reloads nothing and
	/// the second triggers the reload.
	/// </summary>
	protected void HandleFinishedDownloadingGroupData(string iD, List<IDisplayData> listOfData)
	{
		var group = listOfDisplayGroups.FirstOrDefault(group => group.ID == iD);
		group.SetDataOfObjectsInList(listOfData);
		group.DownloadState = DownloadState.COMPLETED;

		var groupShouldReload = group.ObjectRepresentationType == DisplayGroupRepresentationInParentType.BUTTON && currentGroupID == iD;
		if (!groupShouldReload) groupShouldReload = group.ObjectRepresentationType == DisplayGroupRepresentationInParentType.HIDDEN && currentGroupID == iD;
		if (!groupShouldReload) groupShouldReload = group.ObjectRepresentationType == DisplayGroupRepresentationInParentType.HEADER
			&& (group.IsDisplaying || CheckIfParentsAreBeingDisplayed(group.ParentIDs));
        CheckIfDonwloadedAllForCurrentID(groupShouldReload);
	}

	/// <summary>
	/// Parent IDs with no registered group are skipped. One displaying parent is enough to return
	/// true.
	/// </summary>
	private bool CheckIfParentsAreBeingDisplayed(List<string> parentsId)
	{
		foreach (var id in parentsId)
		{
			var group = GetGroupByID(id);
			if (group != null && group.IsDisplaying) return true;
		}
		return false;
	}

	/// <summary>
	/// Leave callbacks run while currentGroupID still holds the old ID, and enter callbacks run
	/// after the switch. Both are skipped when not displaying, when the ID is unchanged, or when
	/// the previous ID is empty, so the first group opened after Show gets no OnEnterGroup.
	/// </summary>
	private void CheckIfEnterOrLeaveGroup(string listName) 
	{
		var changedCurrentGroup = currentGroupID != listName;
		bool shouldYellAboutLeavingGroup = isDisplaying && changedCurrentGroup && !string.IsNullOrEmpty(currentGroupID);
		
		if (shouldYellAboutLeavingGroup)
		{
			HandleBackFromGroup();
			if (OnLeavingGroup != null)
				OnLeavingGroup.Invoke(currentGroupID);
		}

		currentGroupID = listName;
		
		if (shouldYellAboutLeavingGroup)
		{
			HandleEnterGroup();
			if (OnEnteringGroup != null)
				OnEnteringGroup.Invoke(currentGroupID);
		}
	}

	/// <summary>
	/// Shows the same group again with RELOAD by default. Already loaded groups flagged
	/// DoesntReloadGroup are then left as they are.
	/// </summary>
	public virtual void ReloadCurrentList(DisplayLoadType reloadType = DisplayLoadType.RELOAD)
	{
        ShowListAsCurrent(currentGroupID, reloadType);
	}

	/// <summary>
	/// Main rebuild path. Every group's IsDisplaying is cleared first, so after the loop only the
	/// groups picked for this ID are marked as displaying.
	/// </summary>
	protected void ShowListAsCurrent(string nextCurrentID, DisplayLoadType loadType = DisplayLoadType.LOAD)
	{
		CheckIfEnterOrLeaveGroup(nextCurrentID);
		RecycleDisplayObjectsInBottomAndTopOfGroupOfAllGroups(loadType);

        foreach (var group in listOfDisplayGroups) {
            group.IsDisplaying = false;
        }

        if (isDisplaying)
		{
			var groupsToDisplay = listOfDisplayGroups.Where(group => ((group.ParentIDs.Contains(currentGroupID) && 
				group.ObjectRepresentationType != DisplayGroupRepresentationInParentType.HIDDEN) || group.ID == currentGroupID) && group.Enabled).ToList();
			// Entries follow MyOrderInDisplay. The count has to be taken before generation because
			// the fold decision depends on it.
			groupsToDisplay = groupsToDisplay.OrderBy(normalOrder => normalOrder.MyOrderInDisplay).ToList();
			CalculateTotalElementsToDisplay(groupsToDisplay);
			listObjectCreationData.Clear();

			foreach (var group in groupsToDisplay)
            {
                group.IsDisplaying = true;

                // On RELOAD, a loaded group flagged DoesntReloadGroup adds no new creation data.
                // Its header and bottom objects were also spared by the recycle step above.
                if (loadType == DisplayLoadType.RELOAD && group.DoesntReloadGroup && group.IsLoaded) continue;

				// The result does not change inside this loop. So either every group is generated
				// from its data, or each is only checked for a download, and the generation
				// happens on the reload that follows completion.
				if (CheckIfDonwloadedAllForCurrentID(false))
				{
					GenerateCurrentListToDisplay(group);
				}
				else
				{
					DownloadListIfNecessary(group);
				}
			}

			// When all required data is present the overlay is hidden and the blocker handler
			// detached. Otherwise the overlay stays tied to the blocker until the downloads
			// finish.
			if (CheckIfDonwloadedAllForCurrentID(false))
			{
				MonoBehaviourSingleton<LoadingOverlay>.Instance.Hide(mainGroupID);
				MonoBehaviourSingleton<Blocker>.Instance.onChangedBlocker -= HandleChangedBlockedStatus;
				isDownloading = false;
			}
			else
			{
				StartLoadingAnimation();
			}
            
            // The final flag is true for every load type except LOAD.
            mainPanel.DalnodexViewScroller.SetCurrentListOfData(listObjectCreationData, DalnodexViewScrollerController.UpdateMode.LOAD, loadType != DisplayLoadType.LOAD);
			HandleCurrentListChanged(loadType);
			
			// Assigned with =, so each call replaces any earlier handler. The cast needs
			// header-typed object data to be a HeaderDisplayGroup.
			mainPanel.DalnodexViewScroller.OnChangedDisplayData = (displayData) =>
			{
				//Correcting scroller so header display groups only generate one data once
				if (displayData.ObjectData.GetDisplayType() == DisplayObjectType.HEADER &&
				    displayData.ParentGroup.ObjectRepresentationType == DisplayGroupRepresentationInParentType.HEADER)
				{
					displayData.ParentGroup = (HeaderDisplayGroup) displayData.ObjectData;
				}
			};

			// Only a fresh LOAD resets horizontal scroll positions; a RELOAD keeps them.
			if (loadType == DisplayLoadType.LOAD)
			{
				mainPanel.DalnodexViewScroller.ResetHorizontalScrollsPosition();
			}
		}
	}

	/// <summary>
	/// Only groups whose download has not started are fetched. Header groups fetch whenever they
	/// are shown as children. Button, hidden and other types fetch only when they are the current
	/// group, so a button entry fetches nothing until it is clicked.
	/// </summary>
	protected void DownloadListIfNecessary(DisplayGroup groupData) 
	{
		if (groupData.DownloadState != DownloadState.NOT_STARTED) return;

		switch (groupData.ObjectRepresentationType)
		{
			case DisplayGroupRepresentationInParentType.HEADER:
				GuiManager.Instance.StartCoroutine(DownloadGroupData(groupData));
				break;
			case DisplayGroupRepresentationInParentType.BUTTON:
			default:
				if (currentGroupID == groupData.ID)
				{
					GuiManager.Instance.StartCoroutine(DownloadGroupData(groupData));
				}
				break;
		}
	}

	/// <summary>
	/// Starts a download whatever the group's current state, unlike DownloadListIfNecessary.
	/// Passing false keeps the loading overlay from being shown for it.
	/// </summary>
	public void DownloadGroupDataById(string id, bool showLoadingAnimation = true) {
		var group = listOfDisplayGroups.FirstOrDefault(group => group.ID == id);
		GuiManager.Instance.StartCoroutine(DownloadGroupData(group, showLoadingAnimation));
	}

	/// <summary>
	/// Without a connection nothing happens and DownloadState is left unchanged. Otherwise it marks
	/// DOWNLOADING, waits half a second, then calls the group's download delegate with a null
	/// callback. Completion therefore has to come back through HandleFinishedDownloadingGroupData,
	/// as the album groups do.
	/// </summary>
	public IEnumerator DownloadGroupData(DisplayGroup groupData, bool showLoadingAnimation = true)
	{
		if (VerifyInternetConnection()) {
			groupData.DownloadState = DownloadState.DOWNLOADING;
			isDownloading = true;
			if (showLoadingAnimation)
			{
				StartLoadingAnimation();
			}
			yield return new WaitForSeconds(0.5f);
			if (groupData.OnDownloadData != null)
			{
				groupData.OnDownloadData(null);
			}
		}
	}

	/// <summary>
	/// Subscribes to blocker changes so the overlay can appear once the blocker closes. It shows
	/// the overlay now only if no blocker is active, the panel is displaying, there is a connection
	/// and the main panel is active.
	/// </summary>
	private void StartLoadingAnimation()
	{
		MonoBehaviourSingleton<Blocker>.Instance.onChangedBlocker -= HandleChangedBlockedStatus;
		MonoBehaviourSingleton<Blocker>.Instance.onChangedBlocker += HandleChangedBlockedStatus;
		if (!MonoBehaviourSingleton<Blocker>.Instance.IsActive() && isDisplaying && 
		    VerifyInternetConnection() && GuiManager.Instance.IsPanelActive(briraTix.Dalnodex.Enum.PanelType.MainPanel))
		{
			MonoBehaviourSingleton<LoadingOverlay>.Instance.Show(mainGroupID);
		}
	}

	/// <summary>
	/// The overlay comes back only when the blocker closes while a download is still running and
	/// the same conditions as StartLoadingAnimation hold. Any other change hides it.
	/// </summary>
	protected void HandleChangedBlockedStatus(bool isActive)
	{
		if (!isActive && isDownloading && isDisplaying && VerifyInternetConnection() && GuiManager.Instance.IsPanelActive(briraTix.Dalnodex.Enum.PanelType.MainPanel))
		{
			MonoBehaviourSingleton<LoadingOverlay>.Instance.Show(mainGroupID);
		}
		else
		{
			MonoBehaviourSingleton<LoadingOverlay>.Instance.Hide(mainGroupID);
		}
	}

	/// <summary>
	/// Hook run after every rebuild. By default it only refreshes the menu header.
	/// </summary>
	protected virtual void HandleCurrentListChanged(DisplayLoadType loadType = DisplayLoadType.LOAD)
	{
		UpdateMenuPanelHeaderForCurrentGroupDisplay();
	}

	/// <summary>
	/// The back button is enabled whenever the current ID is not the main ID. The heading uses the
	/// group's HeaderTittle, or the raw current ID when no group has that ID.
	/// </summary>
	public virtual void UpdateMenuPanelHeaderForCurrentGroupDisplay()
	{
		if (isDisplaying && GuiManager.Instance.IsPanelActive(briraTix.Dalnodex.Enum.PanelType.MainPanel))
		{
			GuiManager.Instance.GetPanel<MenuPanel>(briraTix.Dalnodex.Enum.PanelType.MenuPanel)
				.EnableBackButton(currentGroupID != mainGroupID);
            if (GetGroupByID(currentGroupID) != null)
            {
                GuiManager.Instance.GetPanel<MenuPanel>(briraTix.Dalnodex.Enum.PanelType.MenuPanel).AdjustHeading(GetGroupByID(currentGroupID).HeaderTittle);
            }
            else
            {
				GuiManager.Instance.GetPanel<MenuPanel>(briraTix.Dalnodex.Enum.PanelType.MenuPanel).AdjustHeading(currentGroupID);
			}
			
		}
	}

	/// <summary>
	/// Counts the entries that will be shown. A hidden group adds its filtered items only when
	/// current; a custom object adds 1 under the current parent; a button adds 1 as an entry or its
	/// items when current; a header adds its items plus 1 for the title when not current. Example:
	/// current hidden group with 5 items plus two header children of 4 items gives 5+5+5=15, above
	/// 12, so folding applies.
	/// </summary>
	protected void CalculateTotalElementsToDisplay(List<DisplayGroup> groupsToDisplay) 
	{
		lastCalculatedTotalDisplayElements = 0;

		foreach (var group in groupsToDisplay)
		{
			switch (group.ObjectRepresentationType)
			{
				case DisplayGroupRepresentationInParentType.HIDDEN:
					if (currentGroupID == group.ID)
					{
						lastCalculatedTotalDisplayElements += group
							.GetFilteredListOfDatasByLanguageAndSearchTerm(searchTerm).Count;
					}
					break;
				case DisplayGroupRepresentationInParentType.CUSTOM_OBJECT:
					if (group.ParentIDs.Contains(currentGroupID))
					{
						lastCalculatedTotalDisplayElements += 1;
					}
					break;
				case DisplayGroupRepresentationInParentType.BUTTON:
					if (currentGroupID != group.ID)
					{
						lastCalculatedTotalDisplayElements += 1;
					}
					else
					{
						lastCalculatedTotalDisplayElements += group
							.GetFilteredListOfDatasByLanguageAndSearchTerm(searchTerm).Count;
					}
					break;
				case DisplayGroupRepresentationInParentType.HEADER:
					if (currentGroupID != group.ID)
					{
						lastCalculatedTotalDisplayElements += 1;
					}
					lastCalculatedTotalDisplayElements += group
						.GetFilteredListOfDatasByLanguageAndSearchTerm(searchTerm).Count;
					break;
			}
		}
	}

	/// <summary>
	/// Mirrors the counting rules above, but a header's title entry is only created when
	/// HeaderTittle is not empty. IsLoaded is set at the end, and the RELOAD skip in
	/// ShowListAsCurrent relies on it.
	/// </summary>
	protected void GenerateCurrentListToDisplay(DisplayGroup groupData)
	{
		switch (groupData.ObjectRepresentationType)
		{
			case DisplayGroupRepresentationInParentType.HIDDEN:
				if (currentGroupID == groupData.ID)
				{
					GenerateDisplayObjectsFromData(groupData);
				}
				break;
			case DisplayGroupRepresentationInParentType.CUSTOM_OBJECT:
				if (groupData.ParentIDs.Contains(currentGroupID))
				{
					var creationdata = DisplayObjectCreator.GenerateCreationDataForObject(DisplayObjectType.CUSTOM_OBJECT, groupData,
						groupData.DisplayCustomObject);
					HandleNewObjectData(creationdata, groupData);
				}
				break;
			case DisplayGroupRepresentationInParentType.BUTTON:
				if (currentGroupID != groupData.ID)
				{
					var creationdata = DisplayObjectCreator.GenerateCreationDataForObject(groupData, groupData);
					HandleNewObjectData(creationdata, groupData);
				}
				else
				{
					GenerateDisplayObjectsFromData(groupData);
				}
				break;
			case DisplayGroupRepresentationInParentType.HEADER:
				if (currentGroupID != groupData.ID && !string.IsNullOrEmpty(((HeaderDisplayGroup)groupData).HeaderTittle))
				{
					//Si tiene tittle para el header, se agrega
					var creationdata = DisplayObjectCreator.GenerateCreationDataForObject(groupData, groupData);
					HandleNewObjectData(creationdata, groupData);
				}
                ((HeaderDisplayGroup)groupData).ListOfObjectDatasInDisplayHeader.Clear();
                GenerateDisplayObjectsFromData(groupData);
				break;
		}

		groupData.IsLoaded = true;
	}

	/// <summary>
	/// Null data is ignored. The click action is attached before routing. In vertical header
	/// groups, item data (anything other than a group entry such as the title) goes into the
	/// header's own list, with songs marked large for LARGE headers. Everything else goes by the
	/// group's region: BODY goes to the scroller list, while HEADER and BOTTOM objects are built,
	/// tracked and parented at once. Any other region adds nothing.
	/// </summary>
	private void HandleNewObjectData(DisplayObjectData data, DisplayGroup groupData)
	{
		if (data != null)
		{
			SetDisplayObjectClickAction(data, groupData);
			if (groupData is HeaderDisplayGroup && !(data.ObjectData is DisplayGroup) && ((HeaderDisplayGroup)groupData).DisplayAxisType == HeaderDisplayGroup.AxisType.VERTICAL)
			{
				if (data.DisplayType == DisplayObjectType.SONG_INFO)
				{
					((SongInfo) data.ObjectData).ShouldDisplayLarge = ((HeaderDisplayGroup) groupData).DisplaySizeType == HeaderDisplayGroup.SizeType.LARGE;
                }
                ((HeaderDisplayGroup)groupData).ListOfObjectDatasInDisplayHeader.Add(data);
				
			}
			else
			{
				switch (groupData.ParentRegion)
				{
					case DisplayRegionType.BODY:
						listObjectCreationData.Add(data);
						break;
					case DisplayRegionType.BOTTOM:
					case DisplayRegionType.HEADER:
						var displayObject = DisplayObjectCreator.BuildDisplayObject(data.DisplayType, data.ParentGroup.ID,
							data.ObjectData, groupData.LanguagesToDisplay, searchTerm);
						displayObject.SetData(data);
						listOfCurrentDisplayObjects.Add(displayObject);
						InitializePooledDisplayObjectInGroup(displayObject, groupData);
						break;
				}
			}
		}

	}

	/// <summary>
	/// An empty list of a completed group yields the optional empty text. An empty list still
	/// downloading goes to the other branch, which adds nothing but can still add the fold button
	/// when ShowAllObjects is set.
	/// </summary>
	protected void GenerateDisplayObjectsFromData(DisplayGroup groupData)
	{
		int counter = 0;
		bool hasMoreObjectsThanCanBeDisplayeWithFold = false;

		var listOfCulturedDatas = groupData.GetFilteredListOfDatasByLanguageAndSearchTerm(searchTerm);
		if (listOfCulturedDatas.Count == 0 && groupData.DownloadState == DownloadState.COMPLETED)
		{
			if (!string.IsNullOrEmpty(groupData.TextDisplayedWhenEmpty))
			{
				var textCreationdata = DisplayObjectCreator.GenerateCreationDataForObject(DisplayObjectType.TEXT, groupData, null, groupData.TextDisplayedWhenEmpty, groupData.LanguagesToDisplay, searchTerm);
				HandleNewObjectData(textCreationdata, groupData);
			}
		}

		else
		{
			for (var i = 0; i < listOfCulturedDatas.Count; i++)
			{
				// Example: StartNumberOfObjectsToShow 3, total 15, 10 items. Items 0 to 2 are
				// added, at item 3 the counter reaches 3 and the loop stops, leaving 3 items plus
				// the fold button.
				if (groupData.StartNumberOfObjectsToShow != 0 && !groupData.ShowAllObjects && lastCalculatedTotalDisplayElements > MIN_ELEMENTS_IN_SCREEN_TO_ENABLE_FOLD)
				{
					if (counter >= groupData.StartNumberOfObjectsToShow)
					{
						hasMoreObjectsThanCanBeDisplayeWithFold = true;
						break;
					}
					counter++;
				}

				var creationdata = DisplayObjectCreator.GenerateCreationDataForObject(groupData,
					listOfCulturedDatas[i], groupData.LanguagesToDisplay, null, searchTerm);
				HandleNewObjectData(creationdata, groupData);
			}

			// The fold button is added both when items were cut and whenever ShowAllObjects is
			// set, even if the list would not have folded.
			if (hasMoreObjectsThanCanBeDisplayeWithFold || groupData.ShowAllObjects)
			{
				var foldCreationdata = DisplayObjectCreator.GenerateCreationDataForObject(DisplayObjectType.SHOW_MORE_OR_LESS_BUTTON, groupData, null,null,
					groupData.LanguagesToDisplay, searchTerm);
				HandleNewObjectData(foldCreationdata, groupData);
			}
		}
	}

	#region Checking Class Selection

	/// <summary>
	/// Each action captures objectData and groupData, but reads currentGroupID at click time.
	/// TOPIC_INFO, SHOW_MORE_OR_LESS_BUTTON and HEADER use groupData, so they need it to be passed
	/// in.
	/// </summary>
	protected virtual void SetDisplayObjectClickAction(DisplayObjectData objectData, DisplayGroup groupData = null)
	{
        switch (objectData.DisplayType)
        {
            case DisplayObjectType.CLASS_TITLE:
                objectData.OnClickAction = delegate {
                    ShowListAsCurrent(((ClassTittleDisplayGroup) objectData.ObjectData).ID,
                        DisplayLoadType.LOAD);
                };
                break;
            case DisplayObjectType.USER_SONG:
                objectData.OnClickAction = delegate
                {
                    SongSelectionManager.Instance.SelectUserSong((UserSong) objectData.ObjectData);
                };
                break;
			case DisplayObjectType.SONG_INFO:
				objectData.OnClickAction = delegate
				{
					SongSelectionManager.Instance.SelectSongInfo((SongInfo) objectData.ObjectData);
				};
				break;
			case DisplayObjectType.TRACK_DISPLAY:
				objectData.OnClickAction = delegate {
                    SongSelectionManager.Instance.SelectUserSong(((TrackSong)objectData.ObjectData).Song);
				};
				break;
			case DisplayObjectType.ALBUM_BUTTON:
                case DisplayObjectType.ALBUM_HOME:
				objectData.OnClickAction = delegate {
						AlbumInfo albumInfo = ((AlbumInfo) objectData.ObjectData).Clone ();
						// The ID includes the current group, so the same album opened from two
						// parents gets two separate groups. An existing group with this ID is
						// removed, so each open builds a new hidden group and downloads again.
						string albumID = "Album" + albumInfo.Id + currentGroupID;
						if (listOfDisplayGroups.Any(displayGroup => displayGroup.ID == albumID)) {
							listOfDisplayGroups.RemoveAll (displayGroup => displayGroup.ID == albumID);
						}
						albumInfo.DisplayType = AlbumInfo.AlbumDisplayType.INFO;
						List<IDisplayData> listDisplayData = new List<IDisplayData> (){ albumInfo };

						// The hidden group's parent is the current group, so back returns there.
						// Its data is the cloned album info first, then the tracks sorted by
						// TrackNumber once the download callback fires.
						var albumGroup = CreateHiddenGroup (currentGroupID, albumID, 0, delegate(Action<bool> finishCallback) {
							DataManager.Instance.GetTracksForAlbum (albumID, albumInfo.Id,
								GuiManager.Instance.UserProfile, delegate(string groupID, bool success, List<TrackSong> listTracks) {
									listTracks = listTracks.OrderBy (track => track.TrackNumber).ToList ();
									listDisplayData.AddRange (listTracks.Cast<IDisplayData> ().ToList ());
									HandleFinishedDownloadingGroupData (albumID, listDisplayData);
								});
						});

						albumGroup.HeaderTittle = albumInfo.AlbumName;

						ShowListAsCurrent (albumID, DisplayLoadType.LOAD);
				};
				break;
            case DisplayObjectType.ALBUM_INFO:
                objectData.OnClickAction = delegate {
                    // If every track is already a favorite, all are unfavorited; otherwise only
                    // the non-favorites are set. Example: 3 tracks with 2 favorites sets only the
                    // third, while 3 of 3 clears all three. Each change is posted as an event.
                    var songs = GetGroupByID(currentGroupID).ListOfDisplayDatas.Where(display => display.GetDisplayType() == DisplayObjectType.TRACK_DISPLAY).Cast<TrackSong>().ToList();
                    var shouldIFavAll = CheckIfAllCurrentSongDataAreFavorites();

                    foreach (var song in songs)
                    {
                        if (shouldIFavAll)
                        {
                            song.Song.FavoriteFlag = false;
                            EventBus.Instance.PostEvent(new OnRequestChangeFavorite(){Song = song.Song});
                        }
                        else if (!song.Song.FavoriteFlag)
                        {
                            song.Song.FavoriteFlag = true;
                            EventBus.Instance.PostEvent(new OnRequestChangeFavorite() { Song = song.Song });
                        }
                    }
                };
                break;
			case DisplayObjectType.SONG_REQUEST:
				objectData.OnClickAction = delegate
				{
					SongSelectionManager.Instance.SelectSongRequest((SongRequest) objectData.ObjectData);
				};
				break;
			case DisplayObjectType.BUTTON:
				objectData.OnClickAction = delegate
				{
					ShowListAsCurrent(((ButtonDisplayGroup) objectData.ObjectData).ID);
				};
				break;
			case DisplayObjectType.GENRE:
				objectData.OnClickAction = delegate
				{
					ShowListAsCurrent(((GenreDisplayData) objectData.ObjectData).GenreName, DisplayLoadType.LOAD);
				};
				break;
			case DisplayObjectType.CLASS_INFO:
				objectData.OnClickAction = delegate
				{
					ShowListAsCurrent(((ClassDisplayGroup) objectData.ObjectData).ID);
				};
				break;
			case DisplayObjectType.TOPIC_INFO:
				objectData.OnClickAction = delegate
				{
					// The target ID is the parent group ID, the topic title and the topic ID
					// joined with no separator.
					ShowListAsCurrent(
						groupData.ID + ((LessonTopicInfo) objectData.ObjectData).Title +
						((LessonTopicInfo) objectData.ObjectData).ID, DisplayLoadType.LOAD);
				};
				break;
			case DisplayObjectType.SHOW_MORE_OR_LESS_BUTTON:
				objectData.OnClickAction = delegate
				{
					// Flips the fold state of the group that built this button, then reloads so
					// GenerateDisplayObjectsFromData applies it.
					groupData.ShowAllObjects = !groupData.ShowAllObjects;
					ReloadCurrentList();
				};
				break;
			case DisplayObjectType.HEADER:
				objectData.OnClickAction = delegate
				{
					ShowListAsCurrent(groupData.ID, DisplayLoadType.LOAD);
				};
				break;
		}
	}

    #endregion
    #region Display Changes

    /// <summary>
    /// The current group must be registered. All returns true on an empty list, so a group with no
    /// tracks counts as all favorites.
    /// </summary>
    private bool CheckIfAllCurrentSongDataAreFavorites() {
        var songs = GetGroupByID(currentGroupID).ListOfDisplayDatas.Where(display => display.GetDisplayType() == DisplayObjectType.TRACK_DISPLAY).Cast<TrackSong>().ToList();

        return songs.All(display => display.Song.FavoriteFlag);
    }
    #endregion
    /// <summary>
    /// With no parent given, HEADER and BOTTOM regions pick their layout container. The object is
    /// then activated and reparented without keeping world position, and its scale and local
    /// position are reset.
    /// </summary>
    protected void InitializePooledDisplayObjectInGroup(DisplayObject displayObject, DisplayGroup groupData, Transform parent = null)
	{
		if (parent == null)
		{
			switch (groupData.ParentRegion)
			{
				case DisplayRegionType.HEADER:
					parent = mainPanel.currentLayout.displayObjectParentHeader;
					break;
				case DisplayRegionType.BOTTOM:
					parent = mainPanel.currentLayout.displayObjectParentBottom;
					break;
			}
		}

		displayObject.gameObject.SetActive(true);
		displayObject.transform.SetParent(parent,false);
		displayObject.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
		displayObject.GetComponent<RectTransform>().localPosition = Vector3.zero;
	}

	/// <summary>
	/// The hardware back button can open the quit prompt at the root.
	/// </summary>
	public void HandleHardwareBackButton()
	{
		HandleBackButton(false);
	}

	/// <summary>
	/// The on-screen back icon does nothing at the root.
	/// </summary>
	public void OnBackButtonPressed()
	{
		HandleBackButton(true);
	}
	
	public virtual void HandleBackButton(bool usedBackIcon)
	{
		if (currentGroupID != mainGroupID)
		{
			ReturnToParentGroup(currentGroupID);
		}
		else if (!usedBackIcon)
		{
			CallQuitMessage();
		}
	}

	/// <summary>
	/// Yes posts the end-of-experience event and saves PlayerPrefs; Cancel does nothing.
	/// </summary>
	protected void CallQuitMessage()
	{
		ModalYesNoPanel.Show("Exit?", "Would you like to exit Manoké?", "Yes", "Cancel", yes =>
		{
			if (yes)
			{
				EventBus.Instance.PostEvent(new OnExperienceEnd());
				PlayerPrefs.Save();
			}
		});
	}

	/// <summary>
	/// Only the first parent ID is used. A group flagged SkipToParentGroup hands back-navigation to
	/// its parent. Example: A→B→C with C flagged goes from C straight to A, while an unflagged C
	/// goes to B. An unknown ID only logs an error.
	/// </summary>
	protected void ReturnToParentGroup(string p_currentGroupID)
	{
		var group = listOfDisplayGroups.FirstOrDefault(f => f.ID == p_currentGroupID);

		if (group != null)
		{
			mainPanel.DalnodexViewScroller.ResetHorizontalScrollsPosition();			
			if (group.SkipToParentGroup)
				ReturnToParentGroup(group.ParentIDs[0]);
			else
				ShowListAsCurrent(group.ParentIDs[0]);
		}
		else
		{
			Debug.LogError("No parent to return to");
		}
	}

	/// <summary>
	/// Hide already recycles the header and bottom objects, so Clear repeats that step; the groups
	/// stay registered.
	/// </summary>
	public virtual void HandleLogout()
	{
		Hide();
		Clear();
	}

	public virtual void Clear()
	{
		RecycleDisplayObjectsInBottomAndTopOfGroupOfAllGroups();
	}

	/// <summary>
	/// Used around the ID switch in CheckIfEnterOrLeaveGroup and by Hide. Nothing happens when the
	/// current ID has no group or no callback.
	/// </summary>
	protected virtual void HandleBackFromGroup()
	{
		if (GetGroupByID(currentGroupID) != null && GetGroupByID(currentGroupID).OnLeaveGroup != null)
		{
			GetGroupByID(currentGroupID).OnLeaveGroup();
		}
	}

	protected virtual void HandleEnterGroup()
	{
		if (GetGroupByID(currentGroupID) != null && GetGroupByID(currentGroupID).OnEnterGroup != null)
		{
            GetGroupByID(currentGroupID).OnEnterGroup();
        }
	}

	/// <summary>
	/// Returns the first group with this ID, or null if none matches.
	/// </summary>
	protected DisplayGroup GetGroupByID(string id)
	{
		return listOfDisplayGroups.FirstOrDefault(f => f.ID == id);
	}
	
	protected void RecycleDisplayObjectsInBottomAndTopOfGroup(string id)
	{
		var group = listOfDisplayGroups.FirstOrDefault(f => f.ID == id);
		RecycleDisplayObjectsInBottomAndTopOfGroupOfGroup(group);
	}

	protected void RecycleDisplayObjectsInBottomAndTopOfGroupOfAllGroups(DisplayLoadType loadType = DisplayLoadType.LOAD)
	{
		foreach (var displayGroup in listOfDisplayGroups)
		{
			if(displayGroup.DoesntReloadGroup && loadType == DisplayLoadType.RELOAD) continue; //if its reloading and the group doesnt reaload just omit current recyling process
			RecycleDisplayObjectsInBottomAndTopOfGroupOfGroup(displayGroup);

		}
	}

	protected bool VerifyInternetConnection()
	{
		return DataManager.Instance.VerifyInternetConnection();
	}
	
	/// <summary>
	/// The Where query is lazy, so recycling has to finish before RemoveAll. Removing first would
	/// leave it nothing to recycle. Clearing IsLoaded lets a RELOAD rebuild the group.
	/// </summary>
	private void RecycleDisplayObjectsInBottomAndTopOfGroupOfGroup(DisplayGroup displayGroupToRecycle)
	{
		var displayRecycled = listOfCurrentDisplayObjects.Where(t => t.Data.ParentGroup.ID == displayGroupToRecycle.ID);
		foreach (var displayObject in displayRecycled)
		{
			displayObject.Recycle();
		}
		listOfCurrentDisplayObjects.RemoveAll(t => t.Data.ParentGroup.ID == displayGroupToRecycle.ID);
		displayGroupToRecycle.IsLoaded = false;
	}

	/// <summary>
	/// Going offline resets groups that were downloading or not started, clearing their data so
	/// they download again later; completed groups keep their data. ONLINE groups are enabled only
	/// when connected, OFFLINE groups only when disconnected, and any other mode ends up disabled.
	/// A reload returns to the main group, not the current one.
	/// </summary>
	public virtual void HandleChangedInternetStatus(bool internetIsUp, bool reloadList)
	{
		foreach (var displayGroup in listOfDisplayGroups)
		{
			if (!internetIsUp)
			{
				// ForcePortrait runs once per group while offline, and not at all when there are
				// no groups.
				if (displayGroup.DownloadState == DownloadState.DOWNLOADING || displayGroup.DownloadState == DownloadState.NOT_STARTED)
				{
					displayGroup.IsLoaded = false;
					displayGroup.DownloadState = DownloadState.NOT_STARTED;
					displayGroup.ListOfDisplayDatas.Clear();
				}

				ScreenHelper.ForcePortrait();
			}

			if (displayGroup.DisplayGroupInternetMode == DisplayGroupInternetMode.ONLINE)
			{
				displayGroup.Enabled = internetIsUp;
			}
			else
			{
				displayGroup.Enabled = displayGroup.DisplayGroupInternetMode == DisplayGroupInternetMode.OFFLINE && !internetIsUp;
			}
		}

		if (isDisplaying && reloadList)
        {
			ShowListAsCurrent(mainGroupID, DisplayLoadType.LOAD);
		}
	}

	/// <summary>
	/// Every group gets the completed song, then visible user-song entries refresh their completed
	/// state.
	/// </summary>
	public virtual void HandleCompletedSong(UserSong song)
	{
		foreach (var displayGroup in listOfDisplayGroups)
		{
			displayGroup.HandleCompletedSong(song);
		}

		UpdateCompleted();
	}

	/// <summary>
	/// Every group gets the favorite change, then visible entries refresh their favorite state.
	/// </summary>
	public virtual void HandleFavorite(OnRequestChangeFavorite message)
	{
		foreach (var displayGroup in listOfDisplayGroups)
		{
			displayGroup.HandleNewFavoriteChange(message.Song);
		}

		UpdateFavorites();
    }

	/// <summary>
	/// Runs only while displaying with a registered current group, and only touches objects the
	/// scroller currently holds.
	/// </summary>
	protected void UpdateCompleted() 
	{
		if (GetGroupByID(currentGroupID) != null && isDisplaying)
		{
			for (var i = 0; i < mainPanel.DalnodexViewScroller.CurrentDisplayObjects.Count; i++) 
			{
				if (mainPanel.DalnodexViewScroller.CurrentDisplayObjects[i].Data.DisplayType == DisplayObjectType.USER_SONG) 
				{
					((UserSongDisplay)mainPanel.DalnodexViewScroller.CurrentDisplayObjects[i]).UpdateLessonIsCompleted();
                }
			}
        }
    }

	/// <summary>
	/// Album, user-song and track entries all receive the same value: whether every TRACK_DISPLAY
	/// entry of the current group is a favorite. It is recomputed for each object.
	/// </summary>
	protected void UpdateFavorites()
	{
		if (GetGroupByID(currentGroupID) != null && isDisplaying)
		{
			for (var i = 0; i < mainPanel.DalnodexViewScroller.CurrentDisplayObjects.Count; i++)
			{
				if (mainPanel.DalnodexViewScroller.CurrentDisplayObjects[i].Data.DisplayType == DisplayObjectType.ALBUM_INFO) 
				{
					((AlbumInfoDisplay)mainPanel.DalnodexViewScroller.CurrentDisplayObjects[i]).ToogleFavorite(CheckIfAllCurrentSongDataAreFavorites());
                }
                else if (mainPanel.DalnodexViewScroller.CurrentDisplayObjects[i].Data.DisplayType == DisplayObjectType.USER_SONG) 
				{
					((UserSongDisplay)mainPanel.DalnodexViewScroller.CurrentDisplayObjects[i]).ToggleFavorite(CheckIfAllCurrentSongDataAreFavorites());
				}
				else if (mainPanel.DalnodexViewScroller.CurrentDisplayObjects[i].Data.DisplayType == DisplayObjectType.TRACK_DISPLAY) 
				{
					((TrackDisplay)mainPanel.DalnodexViewScroller.CurrentDisplayObjects[i]).ToggleFavorite(CheckIfAllCurrentSongDataAreFavorites());
				}
			}
		}
	}
	
}

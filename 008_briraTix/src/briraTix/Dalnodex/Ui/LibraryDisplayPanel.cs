using UnityEngine;
using System.Collections.Generic;
using briraTix.Dalnodex.Utilities;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Database;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Managers.Media;
using briraTix.Dalnodex.Networking;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using System;
using System.Linq;
using Dalnodex.Stage;
using Dalnodex.Stage.UI;

namespace briraTix.Dalnodex.Ui
{
	/// <summary>
	/// Library panel handles all the library/recent group and display interactions.
	/// </summary>
	public class LibraryDisplayPanel : DisplayPanel
	{
		private const string Library = "Library";
		private const string Albums = "Albums";
		private const string Songs = "Songs";
		private const string RecentlyPlayed = "Recently Played";
		private const string StoredSongs = "Stored Songs";
		private string lastClickedTab; // holds the last clicked tab to display when back button is pressed

		[SerializeField] // Button group manager for header buttons
		private ToggleGroupManager buttonGroupManager;

		[SerializeField] // This object is parented and reset in the header and is shown if no songs in library was found
		private CustomDisplay noSongsInLibraryObject;

		[SerializeField] // This object is parented and reset in the header and is shown if no albums in library was found
		private CustomDisplay noAlbumsInLibraryObject;

		[SerializeField] // This object is parented and reset in the header and is shown if no recently played songs in library was found
		private CustomDisplay noRecentSongsInLibraryObject;

		[SerializeField] // This object is parented and reset in the header and is shown if library is not subscribed
		private CustomDisplay notInLibraryObject;

		public override void Setup(MainPanel mainPanel)
		{
			base.Setup(mainPanel);
			this.mainGroupID = LibraryDisplayPanel.Library;
			this.currentGroupID = this.mainGroupID;
			this.InitializeListOfGroups();
		}

		protected override void InitializeListOfGroups()
		{
			base.InitializeListOfGroups();

			InitializeRecentlyGroup();
			InitializeSongsGroup();
			InitializeAlbumsGroup();
			InitializeStoredGroup();
			InitializeHeaderButtonsGroups();
		}

		private void InitializeRecentlyGroup()
		{
			var group = CreateHiddenGroup(Library, RecentlyPlayed, 0, finishCallback =>
			{
				var ev = new OnRequestPlayedHistory();
				EventBus.Instance.PostEvent(ev);
			}, 0);
			group.HeaderTittle = Library;
		}

		private void InitializeSongsGroup()
		{
			var group = CreateHiddenGroup(Library, Songs, 0, finishCallback =>
			{
				var ev = new OnRequestLibrary();
				EventBus.Instance.PostEvent(ev);
			}, 0);
			group.HeaderTittle = Library;
		}

		private void InitializeAlbumsGroup()
		{
			var group = CreateHiddenGroup(Library, Albums, 0, finishCallback =>
			{
				var ev = new OnRequestLibraryAlbums();
				EventBus.Instance.PostEvent(ev);
			}, 0);
			group.HeaderTittle = Library;
		}

		private void InitializeStoredGroup()
		{
			var group = CreateGroupWithHeader(Library, StoredSongs, 1, HeaderDisplayGroup.AxisType.VERTICAL, null, 0, false, true, "See More Songs");
			group.DisplayGroupInternetMode = DisplayGroupInternetMode.OFFLINE;
			group.TextDisplayedWhenEmpty = "No stored songs yet";
			group.HeaderTittle = StoredSongs;
		}

		private void InitializeHeaderButtonsGroups()
		{
			this.buttonGroupManager.Clear();
			this.buttonGroupManager.InitializeGroupManager();
			this.buttonGroupManager.OnPressedButton = this.HandleTabButton;
		}

		private void HandleTabButton(string tabName)
		{
			// A tab press is ignored when it is already the current group or an ancestor of it,
			// which avoids reloading the same list. GetGroupByID is looked up twice, so the
			// current group must exist.
			if(currentGroupID != tabName && GetGroupByID(currentGroupID) != null && !GetGroupByID(currentGroupID).ParentIDs.Contains(tabName))
			{
				lastClickedTab = tabName;
				ShowListAsCurrent(tabName, DisplayLoadType.RELOAD);
			}
		}

		public override void Show(string startGroupID = null)
		{
			this.UpdateDisplayGroupsWithInternetStatus(false);
			// Unsubscribe before subscribing so repeated Show calls leave one handler attached.
			this.mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying -= HandleObjectGenerated;
			this.mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying += HandleObjectGenerated;
			this.isDisplaying = true;

			// With no start group or no tab clicked yet, the panel starts from the default tab:
			// Songs when online, Stored Songs when offline.
			if(string.IsNullOrEmpty(startGroupID) || string.IsNullOrEmpty(lastClickedTab))
			{
				InitializeHeaderButtonsGroups();
				currentGroupID = GuiManager.Instance.IsInternetUp? Songs: StoredSongs;
			}
			// If back button to go to Library main group is used, then display the last clicked tab
			else if(startGroupID == LibraryDisplayPanel.Library)
			{
				currentGroupID = lastClickedTab;
			}
			else
			{
				currentGroupID = startGroupID;
			}

			ShowListAsCurrent(currentGroupID, Ui.DisplayLoadType.LOAD);
			TurnOnOffLibraryHeader();
		}

		public override void Hide()
		{
			// The header and notice objects are moved back to their start parents so they do not
			// stay inside a layout the panel no longer owns.
			base.Hide();
			this.buttonGroupManager.transform.SetParent(buttonGroupManager.GetStartParent());
			noAlbumsInLibraryObject.transform.SetParent(noAlbumsInLibraryObject.GetStartParent());
			noSongsInLibraryObject.transform.SetParent(noSongsInLibraryObject.GetStartParent());
			noRecentSongsInLibraryObject.transform.SetParent(noRecentSongsInLibraryObject.GetStartParent());
			notInLibraryObject.transform.SetParent(notInLibraryObject.GetStartParent());
			this.ClearGroupData(LibraryDisplayPanel.Songs);
			this.ClearGroupData(LibraryDisplayPanel.Albums);
		}

		/// <summary>
		/// Handles the changed internet status used by the guiManager (backgrounded better handling of songs after)
		/// </summary>
		/// <param name="internetIsUp">If set to <c>true</c> internet is up.</param>
		public override void HandleChangedInternetStatus(bool internetIsUp, bool reload)
		{
			base.HandleChangedInternetStatus(internetIsUp, reload);
			this.UpdateDisplayGroupsWithInternetStatus(reload);
		}

		protected void UpdateDisplayGroupsWithInternetStatus(bool reload)
		{
			if (this.listOfDisplayGroups.Count != 0)
			{
				// Offline, the stars icon is masked on every group; online the mask is cleared
				// back to 0.
				this.listOfDisplayGroups.ForEach(groupData => groupData.MaskOptions = GuiManager.Instance.IsInternetUp ? 0 : CreationOptionsMasked.CreationOptionsMaskedEnum.StarsIcon);
			}
			EnableGroupsBasedOnOnlineStatus();

			// The stored-songs request is only sent when going offline with reload requested;
			// every other case reloads Songs, even if the panel was offline.
			if(!GuiManager.Instance.IsInternetUp && reload)
			{
				EventBus.Instance.PostEvent(new OnRequestLocalStoredSongs());
				ShowListAsCurrent(StoredSongs, Ui.DisplayLoadType.LOAD);
			}
			else
			{
				ShowListAsCurrent(Songs, Ui.DisplayLoadType.RELOAD);
			}
		}

		public override void UpdateMenuPanelHeaderForCurrentGroupDisplay()
		{
			base.UpdateMenuPanelHeaderForCurrentGroupDisplay();

			// change parent for these objects if menu is up
			if (isDisplaying && GuiManager.Instance.IsPanelActive(Enum.PanelType.MainPanel))
			{
				noAlbumsInLibraryObject.transform.SetParent(noAlbumsInLibraryObject.GetStartParent());
				noSongsInLibraryObject.transform.SetParent(noSongsInLibraryObject.GetStartParent());
				notInLibraryObject.transform.SetParent(notInLibraryObject.GetStartParent());
				noRecentSongsInLibraryObject.transform.SetParent(noRecentSongsInLibraryObject.GetStartParent());

				UpdateHeaderCheckForGroup(LibraryDisplayPanel.Songs, noSongsInLibraryObject);
				UpdateHeaderCheckForGroup(LibraryDisplayPanel.Albums, noAlbumsInLibraryObject);
				UpdateHeaderCheckForGroup(RecentlyPlayed, noRecentSongsInLibraryObject);

				// Disable the back button at the start of the group
				if (mainGroupID == currentGroupID || GetGroupByID(currentGroupID).ParentIDs[0] == mainGroupID)
				{
					GuiManager.Instance.GetPanel<MenuPanel>(Enum.PanelType.MenuPanel).EnableBackButton(false);
				}
			}
		}

		/// <summary>
		/// Updates the header and also the list of objects for the select display group
		/// </summary>
		/// <param name="p_groupId">P group identifier.</param>
		/// <param name="p_noObjectToReset">P no object to reset.</param>
		private void UpdateHeaderCheckForGroup(string p_groupId, CustomDisplay p_noObjectToReset)
		{

			// An empty notice is shown only for the current group once its download has completed
			// and returned no items, so it never flashes while loading.
			if (p_groupId == currentGroupID && GetGroupByID(p_groupId).ListOfDisplayDatas.Count == 0 && GetGroupByID(p_groupId).DownloadState == DownloadState.COMPLETED)
			{
				if (p_noObjectToReset != null)
				{
					p_noObjectToReset.transform.SetParent(mainPanel.currentLayout.displayObjectParentHeader);
					p_noObjectToReset.transform.SetAsLastSibling();
				}
				notInLibraryObject.transform.SetParent((GuiManager.Instance.Layout.IsLandscapeLayout()) ? ((MainMenuLandscapeLayout)mainPanel.currentLayout).overlayArea : mainPanel.currentLayout.displayObjectParentBottom);
			}
			else if (p_groupId != currentGroupID)
			{
				ClearGroupData(p_groupId);
			}
		}

		public override void HandleBackButton(bool usedBackIcon)
		{
			// if only one parent push quit message
			if (!usedBackIcon && (mainGroupID == currentGroupID || GetGroupByID(currentGroupID).ParentIDs[0] == mainGroupID ))
			{
				CallQuitMessage();
			}
			else
			{
				// Cached online lists are wiped before going back so the shown group fetches fresh
				// data when it is displayed again.
				this.ClearGroupData(Songs);
				this.ClearGroupData(Albums);
				this.ClearGroupData(RecentlyPlayed);
				// The parent is read before the base call, which may change currentGroupID.
				var previousGroupId = GetGroupByID(currentGroupID).ParentIDs[0];
				base.HandleBackButton(usedBackIcon);
				this.Show(previousGroupId);
			}
		}

		private void ClearGroupData(string groupID)
		{
			var group = GetGroupByID(groupID);
			group.ListOfDisplayDatas = new List<IDisplayData>();
			group.DownloadState = DownloadState.NOT_STARTED;
			group.IsLoaded = false;
		}

		public override void HandleReceiveDisplayObjectDatas(OnSendDisplayResults message)
		{
			// A failed download is only logged; any data it carries is still processed below.
			if (!message.Successfull)
			{
				Debug.LogError("Data donwload was not sucesfull");
			}
			string groupThatIsDone = string.Empty;

			// Each branch needs both a matching search type and the expected data key; a message
			// matching neither leaves groupThatIsDone empty and redraws nothing.
			if (message.SearchType == Enum.Search.SearchTypes.Library && message.DictOfDisplayDatas.ContainsKey(DisplayObjectType.USER_SONG))
			{
				groupThatIsDone = LibraryDisplayPanel.Songs;
				var list = message.DictOfDisplayDatas[DisplayObjectType.USER_SONG].Cast<UserSong>().ToList();
				// Online library songs must be favourites with a name; a lesson song is only kept
				// when it belongs to an album.
				list = list.Where(song => !string.IsNullOrEmpty(song.SongInfo.SongName) && (!song.SongInfo.IsLessonFlag || song.SongInfo.IsInAlbum) && song.FavoriteFlag).ToList();
				list.Sort();

				HandleFinishedDownloadingGroupData(LibraryDisplayPanel.Songs, list.Cast<IDisplayData>().ToList());
			}
			else if (message.SearchType == Enum.Search.SearchTypes.LibraryAlbums && message.DictOfDisplayDatas.ContainsKey(DisplayObjectType.ALBUM_INFO))
			{
				groupThatIsDone = LibraryDisplayPanel.Albums;
				var list = message.DictOfDisplayDatas[DisplayObjectType.ALBUM_INFO].Cast<AlbumInfo>().ToList();
				list = list.OrderBy(album => album.AlbumName).ToList();
				// NOTE: albums have no abbilty to order by current, so we wipe out any ordering by server and order by album name

				HandleFinishedDownloadingGroupData(LibraryDisplayPanel.Albums, list.Cast<IDisplayData>().ToList());
			}
			else if (message.SearchType == Enum.Search.SearchTypes.StoredSongs && message.DictOfDisplayDatas.ContainsKey(DisplayObjectType.USER_SONG))
			{
				// reset this group each time
				GetGroupByID(StoredSongs).ListOfDisplayDatas = new List<IDisplayData>();
				groupThatIsDone = LibraryDisplayPanel.StoredSongs;
				var allList = message.DictOfDisplayDatas[DisplayObjectType.USER_SONG].Cast<UserSong>().ToList();
				// Offline, lesson songs are left out entirely, unlike the online Songs tab, which
				// keeps lessons that are in an album.
				var list = allList.Where(song => !string.IsNullOrEmpty(song.SongInfo.SongName) && song.FavoriteFlag && !song.SongInfo.IsLessonFlag).Cast<UserSong>().ToList();
				// NOTE: show songs that are not in favorites as well if we have max number not filled
				if (list.Count < PlayerPreferencesManager.GetMaxStoredSongs())
				{
					var otherList = allList.Where(song => !string.IsNullOrEmpty(song.SongInfo.SongName) && !song.FavoriteFlag && !song.SongInfo.IsLessonFlag).Cast<UserSong>().ToList();
					var numNeeded = PlayerPreferencesManager.GetMaxStoredSongs() - list.Count;
					// If every non-favourite fits, all are added unordered; the final Sort decides
					// their display order either way.
					if (numNeeded > otherList.Count)
					{
						list.AddRange(otherList);
					}
					else
					{
						// When more non-favourites exist than slots, keep the newest by
						// transaction date. E.g. a limit of 10 with 4 favourites gives numNeeded
						// 6, so the 6 most recent of the others are taken.
						otherList = otherList.OrderByDescending(t => t.TransactionDate.Ticks).ToList();
						for (var i = 0; i < numNeeded; i++)
						{
							list.Add(otherList[i]);
						}
					}
				}
				// The date ordering above only picks which songs make the cut; this sort sets the
				// order they are shown in.
				list.Sort();

				HandleFinishedDownloadingGroupData(LibraryDisplayPanel.StoredSongs, list.Cast<IDisplayData>().ToList());
			}
			else if (message.SearchType == Enum.Search.SearchTypes.RecentlyPlayedHistory && message.DictOfDisplayDatas.ContainsKey(DisplayObjectType.USER_SONG))
			{
				groupThatIsDone = RecentlyPlayed;
				var list = message.DictOfDisplayDatas[DisplayObjectType.USER_SONG].Cast<UserSong>().ToList();
				HandleFinishedDownloadingGroupData(RecentlyPlayed, list.Cast<IDisplayData>().ToList());
			}

			EnableGroupsBasedOnOnlineStatus();

			if (string.IsNullOrEmpty(groupThatIsDone))
			{
				return; // no data was downloaded
			}

			var downloadedGroup = GetGroupByID(groupThatIsDone);
			// Only redraw when the group that just finished is on screen, so a late reply for
			// another tab does not swap the visible list.
			if (downloadedGroup != null && downloadedGroup.IsDisplaying)
			{
				base.ReloadCurrentList(DisplayLoadType.RELOAD);
			}

		}

		private void EnableGroupsBasedOnOnlineStatus()
		{
			// Online and offline groups are mutually exclusive: the three online tabs follow the
			// internet state, and Stored Songs takes the opposite.
			this.GetGroupByID(RecentlyPlayed).Enabled = this.GetGroupByID(Songs).Enabled = this.GetGroupByID(Albums).Enabled = GuiManager.Instance.IsInternetUp;
			this.GetGroupByID(StoredSongs).Enabled = !GuiManager.Instance.IsInternetUp;
			if(isDisplaying)
			{
				TurnOnOffLibraryHeader();
			}
		}

		private void TurnOnOffLibraryHeader()
		{
			// The tab header is only attached to the layout while online; offline it goes back to
			// its start parent, so tabs are hidden.
			buttonGroupManager.transform.SetParent((GuiManager.Instance.IsInternetUp) ? mainPanel.currentLayout.displayObjectParentHeader : buttonGroupManager.GetStartParent());
			buttonGroupManager.transform.SetAsFirstSibling();
			// Reparenting can change scale, so it is reset after each move.
			buttonGroupManager.transform.localScale = Vector3.one;
		}

		public override void HandleLogout()
		{
			base.HandleLogout();
			// Groups are cleared before Setup so they are rebuilt after logout instead of being
			// added twice.
			this.listOfDisplayGroups.Clear();
			this.Setup(mainPanel);
		}
	}
}

/*
 * Drives the Home screen's grouped song and album lists. Setup names Home as the root group and
 * registers its groups. Those groups fetch their data either by posting request events or by
 * calling DataManager. Replies come back through HandleReceiveDisplayObjectDatas and
 * HandleFinishedDownloadingAlbums and are routed into groups by string ID. A genre reply also
 * builds one page per genre, each with a top-tracks row and a search field. The search term and
 * isSearching are shared by the search, navigation and hide handlers, and each of those resets or
 * consults them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Enum.Song;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Localization;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Utilities;
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
    public class HomeDisplayPanel : DisplayPanel
    {
        private const string Home = "Home";

        private const string RecentlyAdded = "Recently Added Songs";

        private const string MostPlayed = "Most Played Songs";

        private const string AllPopular = "All Popular Songs";

        private const string AllRecentlyAdded = "All Recently Added Songs";

        private const string AllAlbums = "All Albums";

        private const string Jingles = "Jingles";

        private const string Bgm = "BGM Scores";

        private const string Easy = "Easy Playing";

        private const string Genres = "Explore Genres";

        private const string SearchGenre = "SearchGenre";

        /// <summary>
        /// Compared in HandleFinishedDownloadingAlbums to choose the album display shape, and names
        /// the group whose visibility that callback sets.
        /// </summary>
        private const string Albums = "Albums";

        private const string TopTracks = "TopTracks";

        [SerializeField]
        private Sprite JingleButtonImage;

        [SerializeField]
        private Sprite BgmButtonImage;

        [SerializeField]
        private Sprite EasyButtonImage;

        [SerializeField]
        private CustomDisplay genreSearchInputField;

        [SerializeField]
        private CustomDisplay EmptyElement;

        /// <summary>
        /// Genres from the last GENRE reply. Each genre name is also the ID of its page group,
        /// which is what HandleCurrentListChanged checks currentGroupID against.
        /// </summary>
        private List<GenreDisplayData> listOfGenres = new List<GenreDisplayData>();

        /// <summary>
        /// Set when the genre search text changes, and cleared on Hide and when backing out of a
        /// non-root group. While it is set, a regenerated search field keeps top tracks hidden and
        /// the scroll jump on entering a genre page is skipped.
        /// </summary>
        private bool isSearching;

        public override void Setup(MainPanel mainPanel)
        {
            base.Setup(mainPanel);
            // HandleBackButton compares currentGroupID with this root ID to tell whether
            // navigation is inside a subgroup.
            mainGroupID = "Home";
            currentGroupID = mainGroupID;
            InitializeListOfGroupDatas();
        }

        /// <summary>
        /// Group IDs registered here are matched as plain strings by the reply handlers, the header
        /// click actions and the album callback, so these literals must stay in step with those.
        /// Each delegate only requests data, and the matching group is filled later when the reply
        /// arrives.
        /// </summary>
        protected void InitializeListOfGroupDatas()
        {
            // Placeholder shown in the Home header region only under the offline internet mode.
            AddCustomDisplayObject("Home", "No Internet", mainPanel.currentLayout.noConnection, 0, DisplayRegionType.HEADER, DisplayGroupInternetMode.OFFLINE);
            CreateGroupWithHeader("Home", "Most Played Songs", 0, HeaderDisplayGroup.AxisType.HORIZONTAL, delegate
            {
                EventBus.Instance.PostEvent(new OnRequestPopular
                {
                    SearchOptionType = OnRequestPopular.SearchOption.Top
                });
            }).MaskOptions = briraTix.Dalnodex.Enum.CreationOptionsMasked.CreationOptionsMaskedEnum.UseFullAlbumURI;
            CreateGroupWithHeader("Home", "Recently Added Songs", 1, HeaderDisplayGroup.AxisType.HORIZONTAL, delegate
            {
                EventBus.Instance.PostEvent(new OnRequestRecentlyAdded());
            }).MaskOptions = briraTix.Dalnodex.Enum.CreationOptionsMasked.CreationOptionsMaskedEnum.UseFullAlbumURI;
            // Its entries come from the GENRE reply, which also builds the per-genre pages, so
            // there is no see-all list for this row.
            CreateGroupWithHeader("Home", "Explore Genres", 2, HeaderDisplayGroup.AxisType.HORIZONTAL, delegate
            {
                EventBus.Instance.PostEvent(new OnRequestGenres());
            }, 0, isGenreGroup: true).IsSeeAllButtonVisible = false;
            // The short album row asks for 12 albums under ID Albums, while the hidden All Albums
            // group passes 0. Both requests share one callback that tells them apart by group ID.
            CreateGroupWithHeader("Home", "Albums", 3, HeaderDisplayGroup.AxisType.HORIZONTAL, delegate
            {
                DataManager.Instance.GetAlbums("Albums", 12, HandleFinishedDownloadingAlbums);
            }, 0, false, false, "See All Albums");
            // Each button posts a request for one tag. The USER_SONG reply's SearchType then
            // selects which tag group is filled.
            CreateGroupAcessedByButton("Home", "Jingles", 4, JingleButtonImage, delegate
            {
                EventBus.Instance.PostEvent(new OnRequestAllSongTypes
                {
                    TagList = new List<SongInfo.TagName> { SongInfo.TagName.Jingle }
                });
            });
            CreateGroupAcessedByButton("Home", "BGM Scores", 5, BgmButtonImage, delegate
            {
                EventBus.Instance.PostEvent(new OnRequestAllSongTypes
                {
                    TagList = new List<SongInfo.TagName> { SongInfo.TagName.BGM }
                });
            });
            CreateGroupAcessedByButton("Home", "Easy Playing", 6, EasyButtonImage, delegate
            {
                EventBus.Instance.PostEvent(new OnRequestAllSongTypes
                {
                    TagList = new List<SongInfo.TagName> { SongInfo.TagName.Beginner }
                });
            });
            // The hidden groups have no Home entry of their own. They are opened from header
            // clicks in SetDisplayObjectClickAction, and HeaderTittle reuses the short row's
            // title.
            CreateHiddenGroup("Home", "All Popular Songs", 7, delegate
            {
                EventBus.Instance.PostEvent(new OnRequestSongs
                {
                    SongSearchType = OnRequestSongs.SearchType.Popular
                });
            }).HeaderTittle = "Most Played Songs";
            CreateHiddenGroup("Home", "All Recently Added Songs", 8, delegate
            {
                EventBus.Instance.PostEvent(new OnRequestSongs
                {
                    SongSearchType = OnRequestSongs.SearchType.RecentlyAdded
                });
            }).HeaderTittle = "Recently Added Songs";
            CreateHiddenGroup("Home", "All Albums", 9, delegate
            {
                DataManager.Instance.GetAlbums("All Albums", 0, HandleFinishedDownloadingAlbums);
            }).HeaderTittle = "Albums";
        }

        /// <summary>
        /// Example: a reply for Albums marks every album RECTANGLE, and a reply for All Albums
        /// marks them SQUARE. Whichever group asked, the Albums row is enabled only if this reply's
        /// count is nonzero, so an empty All Albums reply also hides the Home album row. On failure
        /// an empty list is still handed on, so the group finishes with nothing in it.
        /// </summary>
        private void HandleFinishedDownloadingAlbums(string groupID, bool sucess, List<AlbumInfo> albums)
        {
            if (sucess)
            {
                albums.ForEach(delegate (AlbumInfo album)
                {
                    album.DisplayType = ((!(groupID == Albums)) ? AlbumInfo.AlbumDisplayType.SQUARE : AlbumInfo.AlbumDisplayType.RECTANGLE);
                });
                GetGroupByID(Albums).Enabled = albums.Count != 0;
                HandleFinishedDownloadingGroupData(groupID, albums.Cast<IDisplayData>().ToList());
            }
            else
            {
                Debug.LogError("Error Downloading " + groupID);
                GetGroupByID(Albums).Enabled = false;
                HandleFinishedDownloadingGroupData(groupID, new List<IDisplayData>());
            }
        }

        /// <summary>
        /// Routes a reply by which object type its dictionary holds: USER_SONG first, then
        /// SONG_INFO, then GENRE. Within each type, SearchType picks the target group, and
        /// combinations with no case are ignored.
        /// </summary>
        public override void HandleReceiveDisplayObjectDatas(OnSendDisplayResults message)
        {
            List<UserSong> list = new List<UserSong>();
            if (message.DictOfDisplayDatas.ContainsKey(DisplayObjectType.USER_SONG))
            {
                list = message.DictOfDisplayDatas[DisplayObjectType.USER_SONG].Cast<UserSong>().ToList();
                switch (message.SearchType)
                {
                    case SearchTypes.Jingles:
                        if (message.Successfull)
                        {
                            HandleFinishedDownloadingTagData("Jingles", briraTix.Dalnodex.Models.SongInfo.TagName.Jingle, list);
                        }
                        else
                        {
                            // The enum name Jingles matches the ID of the Jingles group, so this
                            // resets that group's download state.
                            GetGroupByID(message.SearchType.ToString()).DownloadState = DownloadState.NOT_STARTED;
                        }
                        break;
                    // BGM and BeginnerSongs do not check Successfull and pass on whatever list
                    // arrived.
                    case SearchTypes.BGM:
                        HandleFinishedDownloadingTagData("BGM Scores", briraTix.Dalnodex.Models.SongInfo.TagName.BGM, list);
                        break;
                    case SearchTypes.BeginnerSongs:
                        HandleFinishedDownloadingTagData("Easy Playing", briraTix.Dalnodex.Models.SongInfo.TagName.Beginner, list);
                        break;
                    // One combined reply fills all three tag groups. Each call filters the same
                    // list by its own tag, so a song carrying several tags appears in every
                    // matching group.
                    case SearchTypes.AllTags:
                        HandleFinishedDownloadingTagData("Jingles", briraTix.Dalnodex.Models.SongInfo.TagName.Jingle, list);
                        HandleFinishedDownloadingTagData("BGM Scores", briraTix.Dalnodex.Models.SongInfo.TagName.BGM, list);
                        HandleFinishedDownloadingTagData("Easy Playing", briraTix.Dalnodex.Models.SongInfo.TagName.Beginner, list);
                        break;
                    case SearchTypes.AllPopular:
                        if (message.Successfull)
                        {
                            // The full lists are shown alphabetically by song name, whatever order
                            // the reply used.
                            list = list.OrderBy((UserSong t) => t.SongInfo.SongName).ToList();
                            HandleFinishedDownloadingGroupData("All Popular Songs", list.Cast<IDisplayData>().ToList());
                        }
                        else
                        {
                            GetGroupByID("All Popular Songs").DownloadState = DownloadState.NOT_STARTED;
                        }
                        break;
                    case SearchTypes.AllRecentlyAdded:
                        if (message.Successfull)
                        {
                            list = list.OrderBy((UserSong t) => t.SongInfo.SongName).ToList();
                            HandleFinishedDownloadingGroupData("All Recently Added Songs", list.Cast<IDisplayData>().ToList());
                        }
                        else
                        {
                            GetGroupByID("All Recently Added Songs").DownloadState = DownloadState.NOT_STARTED;
                        }
                        break;
                    case SearchTypes.GenresSongs:
                        // The EmptyElement item is added to the genre page on every reply, not
                        // only on empty ones. The top tracks and search field are shown only when
                        // songs came back.
                        AddCustomDisplayObject(message.SearchedGenre, message.SearchedGenre + " Empty", EmptyElement, int.MaxValue, DisplayRegionType.BODY, DisplayGroupInternetMode.ONLINE);
                        GetGroupByID(message.SearchedGenre + "TopTracks").Enabled = list.Count > 0;
                        GetGroupByID(message.SearchedGenre + "SearchGenre").Enabled = list.Count > 0;
                        HandleFinishedDownloadingGroupData(message.SearchedGenre, list.Cast<IDisplayData>().ToList());
                        // After an empty reply the genre page is set back to NOT_STARTED, even
                        // though it was just filled.
                        if (list.Count <= 0)
                        {
                            GetGroupByID(message.SearchedGenre).DownloadState = DownloadState.NOT_STARTED;
                        }
                        break;
                }
            }
            else if (message.DictOfDisplayDatas.ContainsKey(DisplayObjectType.SONG_INFO))
            {
                List<SongInfo> songInfos = message.DictOfDisplayDatas[DisplayObjectType.SONG_INFO].Cast<SongInfo>().ToList();
                switch (message.SearchType)
                {
                    case SearchTypes.RecentlyAdded:
                        if (message.Successfull)
                        {
                            // Splits artist names in place before the short rows are filled.
                            // Failed replies leave these rows untouched.
                            songInfos = CheckArtitsNameToSplit(songInfos);
                            HandleFinishedDownloadingGroupData("Recently Added Songs", songInfos.Cast<IDisplayData>().ToList());
                        }
                        break;
                    case SearchTypes.Popular:
                        if (message.Successfull)
                        {
                            songInfos = CheckArtitsNameToSplit(songInfos);
                            HandleFinishedDownloadingGroupData("Most Played Songs", songInfos.Cast<IDisplayData>().ToList());
                        }
                        break;
                    case SearchTypes.GenresTopSongs:
                        // Same visibility rule as GenresSongs, but driven by the top-songs count.
                        GetGroupByID(message.SearchedGenre + "TopTracks").Enabled = songInfos.Count > 0;
                        GetGroupByID(message.SearchedGenre + "SearchGenre").Enabled = songInfos.Count > 0;
                        // The most downloaded come first.
                        HandleFinishedDownloadingGroupData(message.SearchedGenre + "TopTracks", songInfos.OrderByDescending((SongInfo s) => s.DownloadedTimes).Cast<IDisplayData>().ToList());
                        if (songInfos.Count <= 0)
                        {
                            GetGroupByID(message.SearchedGenre).DownloadState = DownloadState.NOT_STARTED;
                        }
                        break;
                }
            }
            else if (message.DictOfDisplayDatas.ContainsKey(DisplayObjectType.GENRE) && message.SearchType == SearchTypes.Genres)
            {
                // Replaces the stored genres before the per-genre pages are built from them.
                listOfGenres = message.DictOfDisplayDatas[DisplayObjectType.GENRE].Cast<GenreDisplayData>().ToList();
                HandleFinishedDownloadingGroupData("Explore Genres", listOfGenres.Cast<IDisplayData>().ToList());
                InitializeListOfGenresDatas();
            }
        }

        /// <summary>
        /// For each genre, builds a vertical page under Explore Genres whose click requests that
        /// genre's songs. Inside that page it adds a TopTracks group and a search input. Example:
        /// genre Rock gives groups Rock, RockTopTracks and RockSearchGenre, the composite IDs that
        /// the reply and search handlers rebuild from SearchedGenre or currentGroupID.
        /// </summary>
        private void InitializeListOfGenresDatas()
        {
            listOfGenres.ForEach(delegate (GenreDisplayData genre)
            {
                HeaderDisplayGroup headerDisplayGroup = CreateGroupWithHeader("Explore Genres", genre.GenreName, 2, HeaderDisplayGroup.AxisType.VERTICAL, delegate
                {
                    EventBus.Instance.PostEvent(new OnRequestGenreSongs
                    {
                        Genre = genre.GenreName
                    });
                });
                headerDisplayGroup.SkipToParentGroup = true;
                headerDisplayGroup.HasDinamycSizedElements = true;
                // Entering a genre page shows its top tracks only if the page already holds songs.
                headerDisplayGroup.OnEnterGroup = EnableTopTracks;
                headerDisplayGroup.TextDisplayedWhenEmpty = "There are no songs available";
                HeaderDisplayGroup topTracksGroup = CreateGroupWithHeader(genre.GenreName, genre.GenreName + "TopTracks", 1);
                topTracksGroup.HeaderTittle = "TopTracks";
                topTracksGroup.MaskOptions = briraTix.Dalnodex.Enum.CreationOptionsMasked.CreationOptionsMaskedEnum.UseFullAlbumURI;
                topTracksGroup.IsSeeAllButtonVisible = false;
                AddCustomDisplayObject(genre.GenreName, genre.GenreName + "SearchGenre", genreSearchInputField);
            });
        }

        /// <summary>
        /// When a genre search field is regenerated, top tracks stay hidden while a search is
        /// active or a term is set. The stored term is then pushed back into the field.
        /// </summary>
        protected override void HandleObjectGenerated(DisplayObject display)
        {
            base.HandleObjectGenerated(display);
            // The search item sits in a group whose ID is the genre name plus SearchGenre, so this
            // suffix check matches the search field of every genre.
            if (display.Data.DisplayType == DisplayObjectType.CUSTOM_OBJECT && display.Data.ParentGroup.ID.Contains("SearchGenre"))
            {
                GetGroupByID(currentGroupID + "TopTracks").Enabled = string.IsNullOrEmpty(searchTerm) && !isSearching && GetGroupByID(currentGroupID).ListOfDisplayDatas.Count > 0;
                SearchGenre component = display.GetComponent<SearchGenre>();
                // The handler is detached while SetText restores the stored term, so restoring it
                // cannot reach HandleSearchChanged and start a reload; it is then reattached.
                component.onChangedInput = null;
                component.SetText(searchTerm);
                component.onChangedInput = HandleSearchChanged;
            }
        }

        private void EnableTopTracks()
        {
            GetGroupByID(currentGroupID + "TopTracks").Enabled = GetGroupByID(currentGroupID).ListOfDisplayDatas.Count > 0;
        }

        /// <summary>
        /// Stores the term for the reload and marks searching. Top tracks are shown only while the
        /// term is empty and the page has songs, so clearing the text brings them back. The list
        /// reloads only while the panel is on screen.
        /// </summary>
        protected void HandleSearchChanged(string currentSearch)
        {
            searchTerm = currentSearch;
            isSearching = true;
            GetGroupByID(currentGroupID + "TopTracks").Enabled = (string.IsNullOrEmpty(searchTerm) && GetGroupByID(currentGroupID).ListOfDisplayDatas.Count > 0);
            if (isDisplaying)
            {
                ReloadCurrentList(DisplayLoadType.RELOAD);
            }
        }

        /// <summary>
        /// Clears search state so the next showing starts unfiltered.
        /// </summary>
        public override void Hide()
        {
            base.Hide();
            searchTerm = string.Empty;
            isSearching = false;
        }

        /// <summary>
        /// Keeps only songs whose TagList contains the tag, then orders them with UserSong's
        /// default comparison before filling the group.
        /// </summary>
        private void HandleFinishedDownloadingTagData(string groupID, SongInfo.TagName tag, List<UserSong> listOfUserSongs)
        {
            List<UserSong> list = (from r in listOfUserSongs
                                   where r.SongInfo.TagList.Contains(tag)
                                   select r).ToList();
            list.Sort();
            HandleFinishedDownloadingGroupData(groupID, list.Cast<IDisplayData>().ToList());
        }

        /// <summary>
        /// Horizontal scrolls are reset on every back press. When leaving a genre page, identified
        /// by Explore Genres as its first parent, the scroller is also forced to recycle. Leaving
        /// any non-root group clears the search before base navigation runs.
        /// </summary>
        public override void HandleBackButton(bool usedBackIcon)
        {
            mainPanel.DalnodexViewScroller.ResetHorizontalScrollsPosition();
            if (currentGroupID != mainGroupID)
            {
                List<string> parentIDs = GetGroupByID(currentGroupID).ParentIDs;
                if (parentIDs.Count > 0 && GetGroupByID(currentGroupID).ParentIDs[0] == "Explore Genres")
                {
                    mainPanel.DalnodexViewScroller.ForceRecycle();
                }
                searchTerm = string.Empty;
                isSearching = false;
            }
            base.HandleBackButton(usedBackIcon);
        }

        protected override void HandleCurrentListChanged(DisplayLoadType loadType = DisplayLoadType.LOAD)
        {
            // Base always receives LOAD. The caller's loadType is used only in the check below.
            base.HandleCurrentListChanged(DisplayLoadType.LOAD);
            // The jump applies only when arriving on a genre page that holds songs, while no
            // search is active and not when returning from playback.
            if (!isSearching && listOfGenres.Any((GenreDisplayData t) => t.GenreName == currentGroupID) && loadType != DisplayLoadType.BACK_FROM_PLAYBACK && GetGroupByID(currentGroupID).ListOfDisplayDatas.Count > 0)
            {
                searchTerm = string.Empty;
                mainPanel.DalnodexViewScroller.SetPosition(95f);
            }
        }

        /// <summary>
        /// Every HEADER object gets its click action replaced. Only the three short rows open their
        /// hidden full lists; clicking other headers does nothing.
        /// </summary>
        protected override void SetDisplayObjectClickAction(DisplayObjectData objectCreated, DisplayGroup groupData = null)
        {
            base.SetDisplayObjectClickAction(objectCreated, groupData);
            DisplayObjectType displayType = objectCreated.DisplayType;
            if (displayType == DisplayObjectType.HEADER)
            {
                objectCreated.OnClickAction = delegate
                {
                    if (groupData.ID == "Most Played Songs")
                    {
                        ShowListAsCurrent("All Popular Songs", DisplayLoadType.LOAD);
                    }
                    else if (groupData.ID == "Recently Added Songs")
                    {
                        ShowListAsCurrent("All Recently Added Songs", DisplayLoadType.LOAD);
                    }
                    else if (groupData.ID == "Albums")
                    {
                        ShowListAsCurrent("All Albums", DisplayLoadType.LOAD);
                    }
                };
            }
        }

        /// <summary>
        /// Splits each song's name in place and returns the same list instance.
        /// </summary>
        private List<SongInfo> CheckArtitsNameToSplit(List<SongInfo> listSong)
        {
            foreach (SongInfo song in listSong)
            {
                Utilities.Utilities.SplitSongName(song);
            }
            return listSong;
        }
    }
}

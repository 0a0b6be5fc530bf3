/*
 * Shows song requests in groups: a main Requests group with Trending, Fulfilled Requests and My
 * Requests subgroups, plus a no-connection header shown offline and a request footer shown online.
 * Setup registers these groups, and each subgroup's load action only posts an event on the
 * EventBus. The results arrive in HandleReceiveDisplayObjectDatas, which filters and sorts them,
 * hands them to the base download handler and reloads the visible list when it was the one
 * updated. Internet status changes enable or disable the subgroups and the request button, and
 * logout clears every group and rebuilds them through Setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Enum.CreationOptionsMasked;
using briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Templates;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;

// What people request but doesn't exist yet in the database.
namespace briraTix.Dalnodex.Ui
{
    public class RequestsDisplayPanel : DisplayPanel
    {
        #region MemberVariables
        private const string Requests = "Requests";
        private const string UserRequests = "My Requests";
        private const string Trending = "Trending";
        private const string FulfilledRequests = "Fulfilled Requests";

        /// <summary>
        /// Set when a song request is clicked and the blocker is shown. A later TrendingRequests
        /// result hides the blocker only while this is true, so other trending refreshes leave the
        /// blocker alone.
        /// </summary>
        bool requestingUpvote;

        [SerializeField] private Sprite TrendingButtonImage;
        [SerializeField] private Sprite FulfilledButtonImage;

        [SerializeField] private Button RequestButton; // The button to request new songs.
        [SerializeField] private CustomDisplay RequestNewSongFooter;

        #endregion

        #region Overrides

        public RequestsDisplayPanel() { }

        /// <summary>
        /// The base setup runs first, then the panel opens on the main Requests group before the
        /// groups are registered. HandleLogout also calls this again after clearing the groups.
        /// </summary>
        public override void Setup(MainPanel mainPanel)
        {
            base.Setup(mainPanel);
            mainGroupID = Requests;
            currentGroupID = mainGroupID;
            InitializeListOfGroupDatas();
        }

        #endregion

        #region Setup

        protected void InitializeListOfGroupDatas()
        {
            AddCustomDisplayObject(Requests, "No Internet", mainPanel.currentLayout.noConnection, 0, DisplayRegionType.HEADER, DisplayGroupInternetMode.OFFLINE);
            AddCustomDisplayObject(Requests, "Footer", RequestNewSongFooter, 0, DisplayRegionType.BOTTOM, DisplayGroupInternetMode.ONLINE);
            AddCustomDisplayObject(new List<string>() { Requests, Trending }, "Footer", RequestNewSongFooter, 0, DisplayRegionType.BOTTOM, DisplayGroupInternetMode.ONLINE);


            // The callback argument is ignored. The load action just posts a request event, and
            // the data comes back later as a message handled in HandleReceiveDisplayObjectDatas.
            CreateGroupAcessedByButton(Requests, Trending, 0, TrendingButtonImage, (Action<bool> callback) =>
            {
                EventBus.Instance.PostEvent(new OnRequestTrendingRequests());
            });

            CreateGroupAcessedByButton(Requests, FulfilledRequests, 1, FulfilledButtonImage, (Action<bool> callback) =>
            {
                EventBus.Instance.PostEvent(new OnRequestFulfiledUserSongs());
            }).TextDisplayedWhenEmpty = "No requests to display";

            // My Requests is built with a vertical header and "See More Songs" text, and
            // MaskOptions is then set on the group that this call returns.
            CreateGroupWithHeader(Requests, UserRequests, 2, HeaderDisplayGroup.AxisType.VERTICAL, (Action<bool> callback) =>
            {
                EventBus.Instance.PostEvent(new OnRequestUserRequests());
            }, 0, false, true, "See More Songs").MaskOptions = CreationOptionsMaskedEnum.SongRequestDisplayAgeDays;
        }

        #endregion

        #region Changing Visibility

        /// <summary>
        /// The base assigns the default click actions first, and only SONG_REQUEST entries get this
        /// override. The cast goes through object so the stored data can be treated as a
        /// SongRequest.
        /// </summary>
        protected override void SetDisplayObjectClickAction(DisplayObjectData objectData, DisplayGroup groupData = null)
        {
            base.SetDisplayObjectClickAction(objectData, groupData);
            switch (objectData.DisplayType)
            {
                case DisplayObjectType.SONG_REQUEST: objectData.OnClickAction = () =>
                {
                    SongSelectionManager.Instance.SelectSongRequest((SongRequest)(object)objectData.ObjectData);
                    requestingUpvote = true;
                    Blocker.Instance.Show("Requesting");
                };
                    break;
            }
        }

        public void UpdateAllRequests()
        {
            DownloadGroupDataById(Trending, false);
            DownloadGroupDataById(UserRequests, false);
            DownloadGroupDataById(FulfilledRequests, false);
        }
        /// <summary>
        /// Groups are enabled or disabled before the base handler runs, so it sees the current
        /// flags. The panel is then forced back to the main group and reloaded.
        /// </summary>
        public override void HandleChangedInternetStatus(bool internetIsUp, bool reload)
        {
            UpdateDisplayGroupsWithInternetStatus();
            base.HandleChangedInternetStatus(internetIsUp, reload);
            ShowListAsCurrent(mainGroupID, DisplayLoadType.LOAD);
            base.ReloadCurrentList(DisplayLoadType.RELOAD);
        }

        protected void UpdateDisplayGroupsWithInternetStatus()
        {
            // Before Setup has registered any groups, the GetGroupByID lookups below would find
            // nothing, so the method stops here.
            if (listOfDisplayGroups.Count == 0) { return; }

            GetGroupByID(Trending).Enabled = GuiManager.Instance.IsInternetUp;
            GetGroupByID(UserRequests).Enabled = GuiManager.Instance.IsInternetUp;
            GetGroupByID(FulfilledRequests).Enabled = GuiManager.Instance.IsInternetUp;

            UpdateRequestButton();
        }

        public override void HandleReceiveDisplayObjectDatas(OnSendDisplayResults message)
        {
            // This check comes before the success test, so a failed trending fetch also releases
            // the blocker raised by a click.
            if (message.SearchType == SearchTypes.TrendingRequests)
            {
                if (requestingUpvote)
                {
                    Blocker.Instance.Hide();
                }
                requestingUpvote = false;
            }
            if (!message.Successfull) { return; }

            string displayGroup = string.Empty;

            switch (message.SearchType)
            {
                // Merges with the current My Requests list. Example: the group holds fast-tracked
                // "B" and normal "A", and the message brings normal unfulfilled "C" and fulfilled
                // "D". The result is [B, C]: the fast-tracked entries stay, and the normal ones
                // are replaced by the unfulfilled non-fast-tracked entries from the message.
                case SearchTypes.UsersRequests:
                    // Keep the fast-tracked requests already shown, then add the unprocessed non-fast-tracked ones.
                    List<SongRequest> pre_requests_isFastTrack = GetGroupByID(UserRequests).
                                                    ListOfDisplayDatas.Cast<SongRequest>().Where(
                                                        f => f.IsFastTrack).OrderBy(o => o.SongName).ToList();
                    List<SongRequest> pre_output = message.DictOfDisplayDatas[DisplayObjectType.SONG_REQUEST].Cast<SongRequest>().ToList();
                    pre_output = pre_output.Where(f => f.DateFullfilled == DateTime.MinValue && !f.IsFastTrack).OrderBy(o => o.SongName).ToList();

                    pre_requests_isFastTrack.AddRange(pre_output);
                    displayGroup = UserRequests;

                    HandleFinishedDownloadingGroupData(UserRequests, pre_requests_isFastTrack.Cast<IDisplayData>().ToList());
                    break;
                // This mirrors the case above. Unfulfilled fast-tracked requests come from the
                // message and go first, and the non-fast-tracked ones are kept from the current
                // group, so each search refreshes only its half of My Requests.
                case SearchTypes.UserFastTrackedRequests:
                    List<SongRequest> pre_output_f = message.DictOfDisplayDatas[DisplayObjectType.SONG_REQUEST].Cast<SongRequest>().ToList();
                    List<SongRequest> pre_output_unprocessed_f = pre_output_f.Where(f => f.DateFullfilled == DateTime.MinValue && f.IsFastTrack).OrderBy(o => o.SongName).ToList();

                    List<SongRequest> pre_requests_f = GetGroupByID(UserRequests).
                                                    ListOfDisplayDatas.Cast<SongRequest>().Where(
                                                        f => !f.IsFastTrack).OrderBy(o => o.SongName).ToList();
                    //AddRange unprocessed fastTrack
                    pre_output_unprocessed_f.AddRange(pre_requests_f);
                    displayGroup = UserRequests;
                    HandleFinishedDownloadingGroupData(UserRequests, pre_output_unprocessed_f.Cast<IDisplayData>().ToList());
                    break;
                // Any fulfilled result empties My Requests and marks it NOT_STARTED, so its
                // contents are not reused as they stand.
                case SearchTypes.RequestAllFullfilledSongs:
                    ClearCacheToDownloadUpdatedRequests();
                    List<UserSong> pre_output1 = message.DictOfDisplayDatas[DisplayObjectType.USER_SONG].Cast<UserSong>().ToList();
                    HandleFinishedDownloadingGroupData(FulfilledRequests, pre_output1.Cast<IDisplayData>().ToList());
                    displayGroup = FulfilledRequests;
                    break;
                case SearchTypes.TrendingRequests:
                    List<SongRequest> pre_output2 = message.DictOfDisplayDatas[DisplayObjectType.SONG_REQUEST].Cast<SongRequest>().ToList();


                    // Only unfulfilled requests are kept, with the most requested first. Example:
                    // counts 3, 9 and 5 are ordered 9, 5, 3.
                    pre_output2 = pre_output2.Where(f =>
                        f.DateFullfilled == DateTime.MinValue).OrderByDescending(o => o.RequestCount).ToList();
                    HandleFinishedDownloadingGroupData(Trending, pre_output2.Cast<IDisplayData>().ToList());
                    displayGroup = Trending;
                    break;
            }
            // displayGroup stays empty for search types not handled above, so only a group that
            // just received data and is on screen gets reloaded.
            if (displayGroup == currentGroupID)
            {
                ReloadCurrentList(DisplayLoadType.RELOAD);
            }
            // Runs after every successful result so the group states and the request button follow
            // the current internet status.
            UpdateDisplayGroupsWithInternetStatus();
        }

        private void ClearCacheToDownloadUpdatedRequests()
        {
            GetGroupByID(UserRequests).ListOfDisplayDatas = new List<IDisplayData>();
            GetGroupByID(UserRequests).DownloadState = DownloadState.NOT_STARTED;
        }
        #endregion

        #region Custom Functions - Open Up New Song Request.

        /// <summary>
        /// Does nothing unless VerifyInternetConnection passes. Otherwise it clears the request
        /// panel's text and stores the current group and main panel state on that panel before
        /// switching to it.
        /// </summary>
        public void ButtonOpenNewSongRequest()
        {
            if (VerifyInternetConnection())
            {
                ((RequestSongPanel)mainPanel.
                 GetDisplay(MainPanel.MainPanelState.RequestSong)).
                    AssignText(string.Empty);
                ((RequestSongPanel)mainPanel.
                 GetDisplay(MainPanel.MainPanelState.RequestSong)).
                    PreviousGroupID = currentGroupID;
                ((RequestSongPanel)mainPanel.
                 GetDisplay(MainPanel.MainPanelState.RequestSong)).
                    PreviousMainPanelState = mainPanel.GetCurrentState();
                mainPanel.ChangeDisplayState(MainPanel.MainPanelState.RequestSong);
            }
        }
        #endregion

        #region Page Navigation and Requirements - Not Logged in, Not connected to internet. Requires custom logic here.
        /// <summary>
        /// After the base switches lists, the request button is refreshed. Opening Fulfilled
        /// Requests also posts an event marking new fulfilled requests as seen.
        /// </summary>
        protected override void HandleCurrentListChanged(DisplayLoadType loadType = DisplayLoadType.LOAD)
        {
            base.HandleCurrentListChanged(DisplayLoadType.LOAD);
            UpdateRequestButton();
            if (currentGroupID == FulfilledRequests)
            {
                EventBus.Instance.PostEvent(new OnNotificatedSeenNewRequests());
            }
        }
        protected void UpdateRequestButton()
        {
            // The button's parent object is hidden while Fulfilled Requests is shown, and the
            // button can only be pressed while the internet is up.
            RequestButton.transform.parent.gameObject.SetActive(currentGroupID != FulfilledRequests);
            RequestButton.interactable = GuiManager.Instance.IsInternetUp;
        }
        #endregion

        #region Logout

        /// <summary>
        /// The group list is emptied before Setup runs, so Setup registers every group afresh for
        /// the next user.
        /// </summary>
        public override void HandleLogout()
        {
            base.HandleLogout();
            listOfDisplayGroups.Clear();
            Setup(mainPanel);
        }
        #endregion
    }
}

/*
 * Runs the song request screen. After a short pause in typing, the panel posts two searches on the
 * event bus, one for existing songs and one for similar requests, and fills two result groups from
 * the OnSendMatchingRequestResults replies. A third group holds a button that switches the panel
 * to entering a new request. There, saving posts an OnSendSongRequest, unless a matching earlier
 * request among the suggestions is selected instead. StateOfPanel decides which groups and
 * controls are visible, and previousSearch and the last* fields drop stale replies and repeated
 * searches. Setup has to run before Show, because it creates the groups that every later step
 * looks up by ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Utilities;

namespace briraTix.Dalnodex.Ui
{
    public class RequestSongPanel : DisplayPanel, IEventListener<OnSendMatchingRequestResults>
    {
        public enum PanelState
        {
            WAITING,
            SEARCHING,
            NEWREQUEST
        }
        
        /// <summary>
        /// These strings are used both as group IDs and as header or heading text, so a change here
        /// renames the group and changes what the user sees.
        /// </summary>
        private const string ExistingSongs = "Existing Songs";
        private const string NewRequest = "New Request";
        private const string RequestSong = "Request Songs";
        private const string SimilarExistingRequests = "Similar Requests";

        /// <summary>
        /// Filled in by whoever opens this panel. The back button and a change in internet status
        /// both return the main panel to this state and group.
        /// </summary>
        [HideInInspector]
        public MainPanel.MainPanelState PreviousMainPanelState;

        [HideInInspector]
        public string PreviousGroupID;

        [SerializeField]
        private Button SendRequestButton;

        /// <summary>
        /// Shown only in the NEWREQUEST state and hidden in the other two.
        /// </summary>
        [SerializeField]
        private GameObject DummyHide;

        [SerializeField]
        private GameObject gameObjectRequestSongPanel;

        [SerializeField]
        private CustomDisplay StillNoMatchButtonPrefab;

        /// <summary>
        /// Matched to InputFields by index in DoSearch, so button i shows or hides according to
        /// field i.
        /// </summary>
        [SerializeField]
        private GameObject[] CancelInputFieldButton;

        /// <summary>
        /// Index 0 is the song name and drives every search. Indexes 1 and 2 also count for the
        /// repeated-search check, and all seven are read when a request is saved.
        /// </summary>
        [SerializeField]
        private InputField[] InputFields;

        /// <summary>
        /// The similar requests from the latest reply. SaveButtonPressed looks here for an existing
        /// request to reuse.
        /// </summary>
        [SerializeField]
        private List<SongRequest> lastMatchingSuggestions;
        /// <summary>
        /// Created once in Setup and filled again on each save, so the same instance is posted
        /// every time.
        /// </summary>
        private OnSendSongRequest onSendSongRequest;
        /// <summary>
        /// The song name with its ends trimmed, from the last search that was started. Results whose
        /// search string differs from it are dropped.
        /// </summary>
        private string previousSearch;

        /// <summary>
        /// Used to track the texts the user had searched for last time.
        /// If the user search for same term again as what was searched for last time,
        /// no call to the server/filter list is made as they are all replicate requests
        /// </summary>
        private string lastSongNameTextSearched = string.Empty;
        /// <summary>
        /// Kept together with lastSongNameTextSearched, so a search that differs only in movie or
        /// director still fires new requests.
        /// </summary>
        private string lastMovieTextSearched = string.Empty;
        private string lastDirectorTextSearched = string.Empty;

        /// <summary>
        /// Written only by ChangeRequestSongPanelState, so the group and button visibility set
        /// there always matches this value.
        /// </summary>
        private PanelState StateOfPanel;
        
        public override void Setup(MainPanel mainPanel)
        {
            // The panel subscribes before base setup, so it receives search replies for as long as
            // the object lives, even while hidden.
            EventBus.Instance.Subscribe(this);

            base.Setup(mainPanel);
            
            mainGroupID = RequestSong;
            currentGroupID = mainGroupID;
            // Must come before ChangeRequestSongPanelState, which looks up all three groups by ID
            // and needs them to exist.
            InitializeListOfGroupDatas();
            
            ChangeRequestSongPanelState(PanelState.WAITING);

            SetupRegexFilters();

            onSendSongRequest = new OnSendSongRequest();
        }

        /// <summary>
        /// Setup RegexFilters for InputFields which accept only Alphanumeric characters
        /// while letting every other character slip away.
        /// </summary>
        private void SetupRegexFilters()
        {
            // whiteList matches every character we don't allow
            string whiteList = "[^0-9a-zA-Z ]+";

            // Anytime the InputField with the change,
            // trim out the characters we don't want in the whitelist
            InputFields[0].onValueChanged.AddListener((string p_value) => {
                // The pattern removes every character that is not an ASCII letter, a digit or a
                // space. For example, "Tum Hi!" becomes "Tum Hi".
                InputFields[0].text = Regex.Replace(p_value, whiteList, string.Empty);
            });

            InputFields[1].onValueChanged.AddListener((string p_value) => {
                InputFields[1].text = Regex.Replace(p_value, whiteList, string.Empty);
            });

            InputFields[2].onValueChanged.AddListener((string p_value) => {
                InputFields[2].text = Regex.Replace(p_value, whiteList, string.Empty);
            });

            InputFields[3].onValueChanged.AddListener((string p_value) => {
                InputFields[3].text = Regex.Replace(p_value, whiteList, string.Empty);
            });

            InputFields[4].onValueChanged.AddListener((string p_value) => {
                InputFields[4].text = Regex.Replace(p_value, whiteList, string.Empty);
            });

            // Skipping Index 5 as it represents Year input field
            InputFields[6].onValueChanged.AddListener((string p_value) => {
                InputFields[6].text = Regex.Replace(p_value, whiteList, string.Empty);
            });
        }

        private void InitializeListOfGroupDatas()
        {
            // ExistingSongs is cast to HeaderDisplayGroup here and in the result handlers, so
            // CreateGroupWithHeader must produce that type.
            CreateGroupWithHeader(RequestSong, ExistingSongs, 1, HeaderDisplayGroup.AxisType.VERTICAL);
            ((HeaderDisplayGroup)GetGroupByID(ExistingSongs)).Enabled = false;
            CreateGroupWithHeader(RequestSong, SimilarExistingRequests, 2, HeaderDisplayGroup.AxisType.VERTICAL);
            // This custom object is the "still no match" button. HandleObjectGenerated wires its
            // click to StillNoMatchButtonPressed.
            AddCustomDisplayObject(RequestSong, NewRequest, StillNoMatchButtonPrefab, 12);
        }

        public override void HandleBackButton(bool p_usedBackButton)
        {
            // Resetting first clears both result groups, so a later Show does not start from old
            // results.
            ChangeRequestSongPanelState(PanelState.WAITING);
            GuiManager.Instance.GetPanel<MainPanel>(Enum.PanelType.MainPanel).ActiveBottomBar(true);
            mainPanel.ChangeDisplayState(PreviousMainPanelState, false, PreviousGroupID);
        }

        void ChangeRequestSongPanelState(PanelState state)
        {
            // Every state change empties both result groups and hides them. Results appear again
            // only after fresh replies.
            GetGroupByID(SimilarExistingRequests).ListOfDisplayDatas.Clear();
            GetGroupByID(SimilarExistingRequests).Enabled = false;

            GetGroupByID(ExistingSongs).ListOfDisplayDatas.Clear();
            GetGroupByID(ExistingSongs).Enabled = false;
            // Clearing only the song memo is enough to force a new request next time, because
            // DoSearch fires when any one of the three memos differs and it searches only with a
            // non-empty song name.
            lastSongNameTextSearched = string.Empty;

            StateOfPanel = state;

            switch (StateOfPanel)
            {
                case PanelState.WAITING:
                    GetGroupByID(NewRequest).Enabled = false;
                    DummyHide.SetActive(false);
                    SendRequestButton.gameObject.SetActive(false);
                    break;
                // NewRequest keeps its current enabled flag here, so a shown "still no match"
                // button stays while a search runs.
                case PanelState.SEARCHING:
                    DummyHide.SetActive(false);
                    SendRequestButton.gameObject.SetActive(false);
                    break;
                case PanelState.NEWREQUEST:
                    // The Send button is left as it is here. StillNoMatchButtonPressed makes it
                    // visible after this call.
                    GetGroupByID(NewRequest).Enabled = false;
                    DummyHide.SetActive(true);
                    break;
            }
        }
        public override void Show(string stateGroupID = null)
        {
            // Removing before adding keeps the handler from being registered twice when Show runs
            // more than once.
            mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying -= HandleObjectGenerated;
            mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying += HandleObjectGenerated;
            isDisplaying = true;

            // currentGroupID is emptied while the list loads and is set to RequestSong just before
            // the reload below.
            currentGroupID = string.Empty;

            if (string.IsNullOrEmpty(stateGroupID))
            {
                stateGroupID = mainGroupID;
            }

            ShowListAsCurrent(stateGroupID, DisplayLoadType.LOAD);

            gameObject.SetActive(true);
            gameObjectRequestSongPanel.gameObject.SetActive(true);
            // The input area is moved under the layout's header parent while shown. Hide puts it
            // back under this panel.
            gameObjectRequestSongPanel.gameObject.transform.SetParent(mainPanel.currentLayout.displayObjectParentHeader);
            gameObjectRequestSongPanel.gameObject.transform.SetAsFirstSibling();

            ChangeRequestSongPanelState(PanelState.WAITING);

            // The loop starts at 1, so the song name field keeps its text. Every other field is
            // cleared.
            for (int i = 1; i < InputFields.Length; i++)
            {
                InputFields[i].text = string.Empty;
            }


            for (int i = 0; i < CancelInputFieldButton.Length; i++)
            {
                CancelInputFieldButton[i].SetActive(false);
            }

            SendRequestButton.interactable = true;

            currentGroupID = RequestSong;

            ReloadCurrentList(DisplayLoadType.RELOAD);

            UpdateMenuPanelHeaderForCurrentGroupDisplay();

            mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying -= HandleObjectGenerated;
            mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying += HandleObjectGenerated;
        }

        protected override void HandleObjectGenerated(DisplayObject display)
        {
            base.HandleObjectGenerated(display);

            if (display.Data.DisplayType == DisplayObjectType.CUSTOM_OBJECT)
            {
                if (display.Data.ParentGroup.ID == NewRequest)
                {
                    // Display objects are reused, so the old listener is removed before adding it
                    // again to avoid duplicate calls per click. Interactability is worked out each
                    // time the button is generated.
                    display.GetComponentInChildren<Button>().interactable = GetIfButtonIsInteractableOrNot();
                    display.GetComponentInChildren<Button>().onClick.RemoveListener(StillNoMatchButtonPressed);
                    display.GetComponentInChildren<Button>().onClick.AddListener(
                        StillNoMatchButtonPressed
                    );
                }
            }
        }

        /// <summary>
        /// Determines the "interactable" value for the NewRequest button
        /// </summary>
        /// <returns><c>true</c>, if interactable was opted, <c>false</c> otherwise.</returns>
        private bool GetIfButtonIsInteractableOrNot()
        {
            // The trimmed song name must be non-empty, so a field holding only spaces does not
            // count as a name.
            var trimmedSongName = InputFields[0].text.RemoveSpaces();
            return !string.IsNullOrEmpty(trimmedSongName) && trimmedSongName.Length > 0;
        }

        public override void Hide()
        {
            base.Hide();
            // This stops a pending debounced search by name. That works because InputFieldModified
            // starts the coroutine by name too.
            StopCoroutine("WaitToSearch");

            LoadingOverlay.Instance.Hide(mainGroupID, "Searching");

            gameObject.SetActive(false);
            gameObjectRequestSongPanel.gameObject.SetActive(false);
            gameObjectRequestSongPanel.gameObject.transform.SetParent(transform);
            gameObjectRequestSongPanel.gameObject.transform.SetAsFirstSibling();

            mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying -= HandleObjectGenerated;
        }

        public override void UpdateMenuPanelHeaderForCurrentGroupDisplay()
        {
            base.UpdateMenuPanelHeaderForCurrentGroupDisplay();

            // This runs after the base update so the input area stays at the top of its parent.
            gameObjectRequestSongPanel.gameObject.transform.SetAsFirstSibling();
            GuiManager.Instance.GetPanel<MenuPanel>(Enum.PanelType.MenuPanel).EnableBackButton(true);
            GuiManager.Instance.GetPanel<MenuPanel>(Enum.PanelType.MenuPanel).AdjustHeading(NewRequest);
        }

        void IEventListener<OnSendMatchingRequestResults>.HandleEvent(OnSendMatchingRequestResults message)
        {
            // Replies for existing songs and similar requests arrive separately. Each one goes
            // through this handler.
            string resultForSearchString = message.SearchString.RemoveSpaces();
            // Ignore if the results are for old search texts
            if (resultForSearchString != previousSearch.RemoveSpaces() ||
                resultForSearchString != InputFields[0].text.RemoveSpaces())
                return;

            if (resultForSearchString == InputFields[0].text.RemoveSpaces())
            {
                // i.e. the results we got from the server are still valid as the previously
                // searched term AND the current input is same. (user didn't changed the text from the call is made uptil now.
                switch (message.RequestsType)
                {
                    case MatchingRequestsSearchType.EXISTING:
                        SetExistingSongsList(message.Sucess, message.ExistingSongs);
                        break;
                    case MatchingRequestsSearchType.SIMILAR:
                        SetRequestEntriesList(message.Sucess, message.SimilarMatchingSongRequests);
                        break;
                    default:
                        break;
                }
            }

            if (isDisplaying)
            {
                // The "still no match" button appears once any reply for the current text has been
                // handled.
                GetGroupByID(NewRequest).Enabled = true;
                ReloadCurrentList(DisplayLoadType.RELOAD);
            }

            // Whichever reply comes first hides the overlay, so the second group can still be
            // loading after it disappears.
            LoadingOverlay.Instance.Hide(mainGroupID, "Searching");
        }

        public void SetExistingSongsList(bool sucess, List<UserSong> foundedSongsList)
        {
            // The server list is filtered again against the current trimmed text and capped at 30
            // entries. A server match that lacks the typed text as a substring is dropped.
            if (sucess && foundedSongsList.Count > 0)
            {
                string textSearched = InputFields[0].text.ToLower().RemoveSpaces();

                List<UserSong> currentSongs = foundedSongsList
                                    .Where(s => s.SongInfo.SongName.ToLower().Contains(textSearched))
                                    .Take(30)
                                    .ToList();

                // Replaces the list rather than adding to it, so only the newest reply is shown.
                GetGroupByID(ExistingSongs).ListOfDisplayDatas = currentSongs.Cast<IDisplayData>().ToList();
				GetGroupByID(ExistingSongs).Enabled = currentSongs.Count > 0;
            }
            else
            {
                GetGroupByID(ExistingSongs).Enabled = false;
                GetGroupByID(ExistingSongs).ListOfDisplayDatas.Clear();
            }

            ((HeaderDisplayGroup)GetGroupByID(ExistingSongs)).DownloadState = DownloadState.COMPLETED;

            //Call reload on displayed list if your displayed
            if (isDisplaying)
            {
                ReloadCurrentList(DisplayLoadType.RELOAD);
            }
        }

        public void SetRequestEntriesList(bool sucess, List<SongRequest> requestEntries)
        {
            // Hides the Blocker that is shown when a suggested request is clicked.
            Blocker.Instance.Hide();

            //If the request was a success. Populate the similar requests display group.
            if (sucess && requestEntries.Count > 0)
            {
                // A failed or empty reply stores an empty list, so a save after it never matches
                // an old suggestion.
                lastMatchingSuggestions = requestEntries;
				GetGroupByID(SimilarExistingRequests).ListOfDisplayDatas = requestEntries.Cast<IDisplayData>().ToList();
				GetGroupByID(SimilarExistingRequests).Enabled = true;
            }
            else
            {
                GetGroupByID(SimilarExistingRequests).ListOfDisplayDatas.Clear();
                lastMatchingSuggestions = new List<SongRequest>();
                GetGroupByID(SimilarExistingRequests).Enabled = false;
            }

            ((HeaderDisplayGroup)GetGroupByID(SimilarExistingRequests)).DownloadState = DownloadState.COMPLETED;

            //Call reload on displayed list if your displayed
            if (isDisplaying)
            {
                ReloadCurrentList(DisplayLoadType.RELOAD);
            }
        }

        public void AssignText(string p_text)
        {
            // Null is stored as an empty string, so later RemoveSpaces calls always get a string.
            InputFields[0].text = string.IsNullOrEmpty(p_text) ? string.Empty : p_text;
        }

        //Called by Unity when the input field values change
        public void InputFieldModified()
        {
            // StartCoroutine fails on an inactive object, so changes made while the panel is
            // hidden start no search.
            if (gameObject.activeSelf)
            {
                // Each change restarts the 0.2 s wait. Typing "a", "ab", "abc" quickly produces a
                // single search for "abc".
                StopCoroutine("WaitToSearch");
                StartCoroutine("WaitToSearch");
            }
        }

        protected override void SetDisplayObjectClickAction(DisplayObjectData objectData, DisplayGroup groupData = null)
        {
            base.SetDisplayObjectClickAction(objectData, groupData);
            switch (objectData.DisplayType)
            {
                case DisplayObjectType.SONG_REQUEST:
                    // Clicking a similar request selects that request instead of creating a new
                    // one.
                    objectData.OnClickAction = delegate ()
                    {
                        // Start new request process with the request object in data
                        SongSelectionManager.Instance.SelectSongRequest((SongRequest)objectData.ObjectData);
                        Blocker.Instance.Show("Requesting");
                    };
                    break;
                default:
                    break;
            }
        }

        IEnumerator WaitToSearch()
        {
            // Wait a moment before doing the search, in case they're still typing
            yield return new WaitForSeconds(0.2f);
            DoSearch();
        }

        /// <summary>
        /// Filters the displayGroups
        /// </summary>
        void DoSearch()
        {
            // Don't search again for the same text
            if (InputFields[0].text.RemoveSpaces() == previousSearch)
            {
                return;
            }

            previousSearch = InputFields[0].text.RemoveSpaces();
            for (int i = 0; i < CancelInputFieldButton.Length; i++)
            {
                // The cancel buttons are updated only after this early return, so a search that
                // repeats the same song name leaves them as they were.
                CancelInputFieldButton[i].SetActive(!string.IsNullOrEmpty(InputFields[i].text));
            }

            string trimmedSongName = InputFields[0].text.RemoveSpaces();
            string trimmedMovieName = InputFields[1].text.RemoveSpaces();
            string trimmedDirectorName = InputFields[2].text.RemoveSpaces();

            bool searchStringIsEmpty = string.IsNullOrEmpty(trimmedSongName) || trimmedSongName.Length == 0;

            // Typing a non-empty name moves WAITING to SEARCHING. NEWREQUEST is never left from
            // here.
            if (StateOfPanel == PanelState.WAITING && !searchStringIsEmpty)
            {
                ChangeRequestSongPanelState(PanelState.SEARCHING);
            }

            switch (StateOfPanel)
            {
                case PanelState.SEARCHING: //When user is searching for a song.
                    if (!searchStringIsEmpty)
                    {
                        // The overlay is keyed by mainGroupID and "Searching". Hide and the reply
                        // handler clear it with the same key.
                        LoadingOverlay.Instance.Show(mainGroupID, "Searching");

                        // Don't bother querying the server if the most recent search string results
                        // is already with us.
                        if (lastSongNameTextSearched != trimmedSongName ||
                            lastMovieTextSearched != trimmedMovieName ||
                            lastDirectorTextSearched != trimmedDirectorName)
                        {
                            // Old results and the "still no match" button are hidden until the new
                            // replies arrive.
                            DisableAllGroups();
                            FireRequests();
                        }
                        else
                        {
                            LoadingOverlay.Instance.Hide(mainGroupID, "Searching");
                        }
                    }
                    else
                    {
                        // An emptied song name drops back to WAITING, which also clears the result
                        // groups.
                        ChangeRequestSongPanelState(PanelState.WAITING);
                        LoadingOverlay.Instance.Hide(mainGroupID, "Searching");
                    }
                    ReloadCurrentList(DisplayLoadType.RELOAD);
                    break;
                case PanelState.NEWREQUEST:
                    //If the user is filling in data for a song request.
                    //Controls the interactability of the SendButton
                    if (!searchStringIsEmpty && trimmedSongName.Length > 3)
                    {
                        SendRequestButton.interactable = !string.IsNullOrEmpty(trimmedSongName);
                    }
                    else
                    {
                        SendRequestButton.interactable = false;
                    }
                    break;
                default:
                    break;
            }
        }

        void FireRequests()
        {
            // The memos and previousSearch are recorded before posting, so a reply that arrives at
            // once already passes the check in HandleEvent.
            lastSongNameTextSearched = InputFields[0].text.RemoveSpaces();
            lastMovieTextSearched = InputFields[1].text.RemoveSpaces();
            lastDirectorTextSearched = InputFields[2].text.RemoveSpaces();

            previousSearch = lastSongNameTextSearched;
            FireRequestForSearchExistingsSongs();
            FireRequestForSearchSimilarRequests();
        }

        private void DisableAllGroups()
        {
            GetGroupByID(ExistingSongs).ListOfDisplayDatas.Clear();
            // Both groups go back to NOT_STARTED. The result handlers set them to COMPLETED.
            GetGroupByID(ExistingSongs).DownloadState = DownloadState.NOT_STARTED;

            GetGroupByID(SimilarExistingRequests).ListOfDisplayDatas.Clear();
            GetGroupByID(SimilarExistingRequests).DownloadState = DownloadState.NOT_STARTED;

            GetGroupByID(NewRequest).Enabled = false;
            GetGroupByID(ExistingSongs).Enabled = false;
            GetGroupByID(SimilarExistingRequests).Enabled = false;
        }

        void FireRequestForSearchExistingsSongs()
        {
            var req = new OnSendSearchingForExistingSongs() { SearchValue = InputFields[0].text.RemoveSpaces() };
            EventBus.Instance.PostEvent(req);
        }

        public void FireRequestForSearchSimilarRequests()
        {
            // Only posted while the panel is displaying, and it asks for at most 30 similar
            // requests.
            if (isDisplaying)
            {
                var req = new OnSendMatchingRequests()
                {
                    SearchValue = InputFields[0].text.RemoveSpaces(),
                    MaxNumberOfList = 30
                };

                EventBus.Instance.PostEvent(req);
            }
        }

        public void CancelButtonPressed(int index)
        {
            // Send is turned off until the next debounced search in the NEWREQUEST state sets it
            // again.
            SendRequestButton.interactable = false;
            InputFields[index].text = string.Empty;
            // previousSearch is cleared so that the search started below is not skipped as a
            // repeat.
            previousSearch = string.Empty;
            InputFieldModified();

            bool AllStringsEmpty = true;
            // Every field counts here, including year and album. Leaving any one of them filled
            // keeps the current state.
            for (int i = 0; i < InputFields.Length; i++)
            {
                if (InputFields[i].text != string.Empty)
                {
                    AllStringsEmpty = false;
                }
            }

            if (AllStringsEmpty)
            {
                // The panel returns to WAITING right away, without waiting for the debounced
                // search, which also finds an empty name.
                ChangeRequestSongPanelState(PanelState.WAITING);
                ReloadCurrentList(DisplayLoadType.RELOAD);
            }
        }

        public void Escape()
        {
            OnBackButtonPressed();
        }

        public void SaveButtonPressed()
        {
            FillSongRequestEvent();

            // Only a request the current user did not make can be reused, and its song name must
            // match exactly, including case.
            bool FoundSimilarExistingSong = false;
            if (lastMatchingSuggestions != null)
            {
                for (int i = 0; i < lastMatchingSuggestions.Count; i++)
                {
                    // What we're looking for?
                    // #1 Is we've matching song name in our database.
                    // #2 this matching song , is not requested by the current user,
                    if (!lastMatchingSuggestions[i].CurrentUserRequested
                        && onSendSongRequest.SongName == lastMatchingSuggestions[i].SongName)

                    {
                        // Every other entered property must either be empty or the same in both.
                        if (!string.IsNullOrEmpty(onSendSongRequest.Movie)
                            && onSendSongRequest.Movie != lastMatchingSuggestions[i].MovieName)
                            continue;
                        if (!string.IsNullOrEmpty(onSendSongRequest.MusicDirector)
                            && onSendSongRequest.MusicDirector != lastMatchingSuggestions[i].MusicDirector)
                            continue;
                        if (!string.IsNullOrEmpty(onSendSongRequest.MusicDirector)
                            && onSendSongRequest.MusicDirector != lastMatchingSuggestions[i].MusicDirector)
                            continue;
                        if (!string.IsNullOrEmpty(onSendSongRequest.SongArtist)
                            && onSendSongRequest.SongArtist != lastMatchingSuggestions[i].SongArtist)
                            continue;
                        if (!string.IsNullOrEmpty(onSendSongRequest.Lyricist)
                            && onSendSongRequest.Lyricist != lastMatchingSuggestions[i].Lyricist)
                            continue;
                        if (!string.IsNullOrEmpty(onSendSongRequest.Album)
                            && onSendSongRequest.Album != lastMatchingSuggestions[i].Album)
                            continue;

                        SongSelectionManager.Instance.SelectSongRequest(lastMatchingSuggestions[i]);
                        FoundSimilarExistingSong = true;
                        break;
                    }
                }
            }

            // A new request is posted only when no suggestion was reused.
            if (!FoundSimilarExistingSong)
            {
                EventBus.Instance.PostEvent(onSendSongRequest);
            }

            // The panel is reset before it closes, so it opens empty next time.
            ChangeRequestSongPanelState(PanelState.WAITING);
            ReloadCurrentList(DisplayLoadType.RELOAD);

            OnBackButtonPressed();
            
        }

        /// <summary>
        /// The fields are read by index, so InputFields must keep the order song, movie, music
        /// director, artist, lyricist, year, album. Every value is trimmed at both ends; inner
        /// spaces stay.
        /// </summary>
        private void FillSongRequestEvent()
        {
            onSendSongRequest.SongName = InputFields[0].text.RemoveSpaces();
            onSendSongRequest.Movie = InputFields[1].text.RemoveSpaces();
            onSendSongRequest.MusicDirector = InputFields[2].text.RemoveSpaces();
            onSendSongRequest.SongArtist = InputFields[3].text.RemoveSpaces();
            onSendSongRequest.Lyricist = InputFields[4].text.RemoveSpaces();
            onSendSongRequest.Year = InputFields[5].text.RemoveSpaces();
            onSendSongRequest.Album = InputFields[6].text.RemoveSpaces();
        }

        /// <summary>
        /// Switches the panel to entering the details of a new song request.
        /// </summary>
        public void StillNoMatchButtonPressed()
        {
            // This hides the "still no match" group and shows DummyHide.
            ChangeRequestSongPanelState(PanelState.NEWREQUEST);
            ReloadCurrentList(DisplayLoadType.RELOAD);

            SendRequestButton.gameObject.SetActive(true);
        }

        public override void HandleChangedInternetStatus(bool internetIsUp, bool reload)
        {
            if (isDisplaying)
            {
                // Whatever status is reported, a displayed panel returns to the previous main
                // panel state, as on back, but does not reset its own state first.
                GuiManager.Instance.GetPanel<MainPanel>(Enum.PanelType.MainPanel).ActiveBottomBar(true);
                mainPanel.ChangeDisplayState(PreviousMainPanelState, false, PreviousGroupID);
            }
        }
    }
}

/*
 * Search screen: text typed in SearchInputField is debounced for 0.2 seconds and then posted as
 * OnSendSearchRequest on the EventBus. Results come back through HandleReceiveDisplayObjectDatas,
 * which fills one header group per WorldSearchSubCategories value plus an Albums group; each group
 * is enabled only when its language-filtered list is non-empty. currentSearchState, previousSearch
 * and isGoingToSearch are shared by the typing, debounce and result handlers to discard stale
 * results. Language choices live in dictOfLanguages, are saved to
 * PlayerPreferencesManager.DefaultLanguage and are applied as LanguagesToDisplay on every result
 * group. Helpers that toggle groups return whether anything changed, so callers reload the list
 * only when needed.
 */
namespace briraTix.Dalnodex.Ui
{
    using System.Collections;
    using System.Collections.Generic;
    using System;
    using System.Globalization;
    using System.Linq;

    using briraTix.Dalnodex.Enum;
    using briraTix.Dalnodex.Enum.Search;
    using briraTix.Dalnodex.Events;
    using briraTix.Dalnodex.Events.Models;
    using briraTix.Dalnodex.Extensions;
    using briraTix.Dalnodex.Models;
    using briraTix.Dalnodex.Services;
    using briraTix.Dalnodex.Utilities;
    using briraTix.Dalnodex.Websockets;

    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class SearchDisplayPanel : DisplayPanel
    {
        /// <summary>
        /// Results is the only state in which UpdateRequestButtonState enables the request button.
        /// </summary>
        private enum SearchState
        {
            NoRequestMade,
            Searching,
            Results
        }

        [SerializeField]
        private CustomInputField SearchInputField = null;

        [SerializeField]
        private CustomDisplay CancelButtonGO = null;

        [SerializeField]
        private CustomDisplay RequestButtonPrefab = null;

        [SerializeField]
        private CustomDisplay SearchFieldGO = null;

        [SerializeField]
        private CustomDisplay SearchBodyGO = null;

        [SerializeField]
        private Button SelectLanguagesButton = null;

        [SerializeField]
        private Text SelectedLanguagesText = null;

        private SearchState currentSearchState = SearchState.NoRequestMade;

        /// <summary>
        /// True only during the 0.2 second wait in WaitToSearch; results arriving then are dropped.
        /// </summary>
        private bool isGoingToSearch = false;
        /// <summary>
        /// Set again on every list change, so the request button animation plays at most once per
        /// change.
        /// </summary>
        private bool hasToPlayButtonAnimation = true;

        #region DisplayGroup IDs
        private const string RequestButton = "RequestButton";

        private const string SearchList = "Search";
        private const string SongNames = "Song Names";
        private const string MovieNames = "Movie Names";
        private const string MusicDirectors = "Music Directors";
        private const string Artists = "Artists";
        private const string DefaultSearchLanguage = "All";
        private const string SearchNoInternetReference = "No Internet";
        private const string SearchHeaderReference = "Search Header";
        private const string SearchBody = "Search Body";
        private const string Albums = "Albums";
        #endregion

        /// <summary>
        /// The last term sent, with RemoveSpaces applied; it is compared with both the field text
        /// and incoming results.
        /// </summary>
        private string previousSearch = string.Empty;

        private string languagesToSearchText = "All languages";

        private List<string> listOfSelectedLanguages = new List<string>();

        /// <summary>
        /// The comparer is case-insensitive, so lower-case names read from preferences match
        /// entries such as "Hindi".
        /// </summary>
        private Dictionary<string, bool> dictOfLanguages = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        #region Standard Functions
        public SearchDisplayPanel()
        {

        }

        public override void Setup(MainPanel mainPanel)
        {
            base.Setup(mainPanel);

            // The main group ID must be set before InitializeListOfGroups, which adds every object
            // and group under SearchList.
            mainGroupID = SearchList;
            currentGroupID = mainGroupID;

            InitializeListOfGroups();
            InitializeLanguages();

            currentSearchState = SearchState.NoRequestMade;
        }

        protected override void InitializeListOfGroups()
        {
            base.InitializeListOfGroups();

            // The request button starts disabled; only UpdateRequestButtonState turns it on.
            AddCustomDisplayObject(SearchList, RequestButton, RequestButtonPrefab, int.MaxValue, DisplayRegionType.BODY, DisplayGroupInternetMode.ONLINE).Enabled = false;
            // The no-connection header shows in OFFLINE mode, while the search field and body show
            // in ONLINE mode and are marked DoesntReloadGroup.
            AddCustomDisplayObject(SearchList, SearchNoInternetReference, mainPanel.currentLayout.noConnection, 0, DisplayRegionType.HEADER, DisplayGroupInternetMode.OFFLINE);
            AddCustomDisplayObject(SearchList, SearchHeaderReference, SearchFieldGO, 0, DisplayRegionType.HEADER, DisplayGroupInternetMode.ONLINE).DoesntReloadGroup = true;
            AddCustomDisplayObject(SearchList, SearchBody, SearchBodyGO, 0, DisplayRegionType.HEADER, DisplayGroupInternetMode.ONLINE).DoesntReloadGroup = true;

            InitializeWorldSubSearchCategories();
        }

        private void InitializeWorldSubSearchCategories()
        {
            // Group IDs come from Enum.GetName of the loop index, so they match the
            // kvp.Key.ToString() lookups in HandleReceiveDisplayObjectDatas and the lookups in
            // SetLanguagesEnabled. Each group starts COMPLETED and disabled, and only receives
            // data from results.
            for (int index = 0; index < Enum.GetValues(typeof(WorldSearchSubCategories)).Length; index++)
            {
                HeaderDisplayGroup group = CreateGroupWithHeader(SearchList, Enum.GetName(typeof(WorldSearchSubCategories), index), index, HeaderDisplayGroup.AxisType.VERTICAL, null, 3, false, true, "See More Songs");
                group.DownloadState = DownloadState.COMPLETED;
                group.Enabled = false;
                // Values without a case keep the title given to CreateGroupWithHeader.
                switch ((WorldSearchSubCategories)Enum.GetValues(typeof(WorldSearchSubCategories)).GetValue(index))
                {
                    case WorldSearchSubCategories.SongName: group.HeaderTittle = SongNames; break;
                    case WorldSearchSubCategories.MovieNames: group.HeaderTittle = MovieNames; break;
                    case WorldSearchSubCategories.MusicDirectors: group.HeaderTittle = MusicDirectors; break;
                    case WorldSearchSubCategories.Artist: group.HeaderTittle = Artists; break;
                }
            }
            // Albums is built outside the enum loop, with its ID equal to the Albums constant that
            // the result and filter code use.
            HeaderDisplayGroup albumGroup = CreateGroupWithHeader(SearchList, Albums, 6, HeaderDisplayGroup.AxisType.VERTICAL, null, 3, false, true, "See More Songs");
            albumGroup.DownloadState = DownloadState.COMPLETED;
            albumGroup.Enabled = false;
        }

        private void InitializeLanguages()
        {
            SelectLanguagesButton.onClick.AddListener(OpenLanguagesPopup);
            listOfSelectedLanguages = new List<string>();
        }

        public override void Show(string stateGroupID = null)
        {
            // The cancel button is visible exactly when the field has text.
            CancelButtonGO.gameObject.SetActive(!string.IsNullOrEmpty(SearchInputField.text));
            UpdateSearchLanguagesText();
            UpdateRequestButtonState();
            // Removing before adding keeps repeated Show calls from subscribing
            // HandleObjectGenerated twice; Hide removes it again.
            mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying -= HandleObjectGenerated;
            mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying += HandleObjectGenerated;
            base.Show(stateGroupID);
            SearchInputField.ActivateInputField();
        }

        public override void Hide()
        {
            base.Hide();
            mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying -= HandleObjectGenerated;
            // Hides the overlay so a pending search does not leave it on screen after the panel
            // closes.
            MonoBehaviourSingleton<LoadingOverlay>.Instance.Hide(mainGroupID, "Searching");
        }

        public override void HandleBackButton(bool p_usedBackButton)
        {
            MonoBehaviourSingleton<LoadingOverlay>.Instance.Hide(mainGroupID, "Searching");
            // Back while typing only clears the field and drops focus; otherwise navigation goes
            // to the base panel.
            if (SearchInputField.isFocused)
            {
                SearchInputField.text = string.Empty;
                EventSystem.current.SetSelectedGameObject(null);
            }
            else
                base.HandleBackButton(p_usedBackButton);
        }

        public override void HandleChangedInternetStatus(bool internetIsUp, bool reload)
        {
            base.HandleChangedInternetStatus(internetIsUp, reload);

            // Any connectivity change resets the search and empties every result group before the
            // list reloads.
            StopSearchButtonClick();
            UpdateRequestButtonState();
            ClearWorldSearchSubCategoriesGroupDatas();
            ReloadCurrentList(DisplayLoadType.RELOAD);
        }

        public override void HandleReceiveDisplayObjectDatas(OnSendDisplayResults message)
        {
            // Drops results that are stale (the term differs from the last sent search or from the
            // current field text, ends trimmed), not from a World search, or arriving while a
            // debounced search is still pending.
            if (message.SearchString.RemoveSpaces() != previousSearch.RemoveSpaces() || message.SearchString.RemoveSpaces() != SearchInputField.text.RemoveSpaces()
                || message.SearchType != SearchTypes.World || isGoingToSearch) return;

            // Past the check above, only a World search reaches this point, so the sound plays
            // when the message has FoundString set.
            if (message.SearchType == SearchTypes.World && message.FoundString ||
                    message.SearchType == SearchTypes.WorldSearchRequests && message.DictOfDisplayDatas.ContainsKey(DisplayObjectType.SONG_REQUEST))
                AudioManager.PlaySFX(Sounds.ResultsReady);


            currentSearchState = SearchState.Results;
            
            UpdateSearchLanguagesText();
            UpdateRequestButtonState();
            // Every group is emptied first, so categories missing from this message stay empty and
            // disabled.
            ClearWorldSearchSubCategoriesGroupDatas();

            foreach (KeyValuePair<WorldSearchSubCategories, List<UserSong>> kvp in message.DictListsSearchedSongs)
            {
                // The enum name is the group ID created in InitializeWorldSubSearchCategories.
                string currentGroup = kvp.Key.ToString();
                HandleFinishedDownloadingGroupData(currentGroup, kvp.Value.Cast<IDisplayData>().ToList());
            }
            if (message.DictOfDisplayDatas.ContainsKey(DisplayObjectType.ALBUM_INFO))
                HandleFinishedDownloadingGroupData(Albums, message.DictOfDisplayDatas[DisplayObjectType.ALBUM_INFO].Cast<IDisplayData>().ToList());

            // The return value is ignored because a reload follows in every case.
            CheckWorldSearchSubCategoriesGroupElementsFilteredList();

            ReloadCurrentList(DisplayLoadType.RELOAD);
            MonoBehaviourSingleton<LoadingOverlay>.Instance.Hide(mainGroupID, "Searching");
        }

        protected override void HandleCurrentListChanged(DisplayLoadType loadType = DisplayLoadType.LOAD)
        {
            base.HandleCurrentListChanged(loadType);
            hasToPlayButtonAnimation = true;
        }
        #endregion

        #region Search
        /// <summary>
        /// Each edit restarts the timer: stopping WaitToSearch by name before starting it means
        /// only the last keystroke's wait runs, so typing "abc" quickly sends one search for "abc"
        /// 0.2 seconds after the last key.
        /// </summary>
        public void SearchInputUpdated()
        {
            CancelButtonGO.gameObject.SetActive(!string.IsNullOrEmpty(SearchInputField.text));

            if (CheckIfNeedsToSearch())
            {
                MonoBehaviourSingleton<LoadingOverlay>.Instance.Show(mainGroupID, "Searching");
                StopCoroutine("WaitToSearch");
                StartCoroutine("WaitToSearch");
            }
        }

        private IEnumerator WaitToSearch()
        {
            isGoingToSearch = true;
            currentSearchState = SearchState.Searching;
            // Entering Searching turns the request button off, and the list reloads only if that
            // changed its state.
            if (UpdateRequestButtonState()) ReloadCurrentList(DisplayLoadType.RELOAD);

            yield return new WaitForSeconds(0.2f);
            isGoingToSearch = false;

            // The field is read again after the wait, so the term sent is whatever was typed by
            // then.
            if (!string.IsNullOrEmpty(SearchInputField.text) || SearchInputField.text.RemoveSpaces() != previousSearch)
                DoSearch(false);
        }

        /// <summary>
        /// Returns true only for non-blank text that differs from previousSearch. For example, with
        /// previousSearch "love", the text "love" returns false and keeps the results, while "lov"
        /// clears the old results and returns true. Blank text runs StopSearchButtonClick and
        /// returns false.
        /// </summary>
        private bool CheckIfNeedsToSearch()
        {
            if (string.IsNullOrEmpty(SearchInputField.text.RemoveSpaces()) || SearchInputField.text.RemoveSpaces() != previousSearch)
            {
                bool requestButtonStateChanged = UpdateRequestButtonState();
                bool filteredListChanged = ClearWorldSearchSubCategoriesGroupDatas();

                if (requestButtonStateChanged || filteredListChanged)
                    ReloadCurrentList(DisplayLoadType.RELOAD);
            }

            if (string.IsNullOrEmpty(SearchInputField.text.RemoveSpaces()))
            {
                StopSearchButtonClick();
                return false;
            }
            else if (SearchInputField.text.RemoveSpaces() == previousSearch)
                return false;
            else
                return true;
        }

        /// <summary>
        /// While MainPanel.Exitting is set, only the overlay and the label are updated; the field,
        /// previousSearch and the state are kept.
        /// </summary>
        public void StopSearchButtonClick()
        {
            MonoBehaviourSingleton<LoadingOverlay>.Instance.Hide(mainGroupID, "Searching");
            UpdateSearchLanguagesText();

            if (!MainPanel.Exitting)
            {
                SearchInputField.text = string.Empty;
                previousSearch = string.Empty;
                CancelButtonGO.gameObject.SetActive(false);
                currentSearchState = SearchState.NoRequestMade;

                bool requestButtonStateChanged = UpdateRequestButtonState();
                bool filteredListChanged = ClearWorldSearchSubCategoriesGroupDatas();

                if (requestButtonStateChanged || filteredListChanged)
                    ReloadCurrentList(DisplayLoadType.RELOAD);
            }
        }

        private void DoSearch(bool p_finishedTyping)
        {
            // previousSearch is set before posting, so the results handler can match the reply
            // against it.
            previousSearch = SearchInputField.text.RemoveSpaces();

            if (UpdateRequestButtonState()) ReloadCurrentList(DisplayLoadType.RELOAD);

            OnSendSearchRequest searchRequest = new OnSendSearchRequest();
            searchRequest.SearchValue = SearchInputField.text.RemoveSpaces();
            EventBus.Instance.PostEvent<OnSendSearchRequest>(searchRequest);
        }
        #endregion

        #region Languages
        /// <summary>
        /// Rebuilds the language table from listOfLanguages plus "All" and turns on the saved ones.
        /// For example, with ["Hindi", "Tamil"] and a saved "tamil", only Tamil is on; with a saved
        /// "french", nothing matches and "All" is turned on. Dictionary.Add throws on a key already
        /// present, so the list must not repeat a name or contain "All", ignoring case.
        /// </summary>
        public void UpdateLanguagesList(List<string> listOfLanguages)
        {
            dictOfLanguages.Clear();
            // The saved preferences below switch entries on; "All" is on only when it was saved or
            // nothing else is.
            dictOfLanguages.Add(DefaultSearchLanguage, false);
            listOfLanguages.ForEach((language) => { dictOfLanguages.Add(language, false); });

            // The preference holds a comma-separated list of lower-case names, for example
            // "hindi,tamil", written by ChangeLanguageTexts.
            var languagesPreferences = PlayerPreferencesManager.DefaultLanguage.Split(',');
            for (var i = 0; i < languagesPreferences.Length; i++)
            {
                if (dictOfLanguages.ContainsKey(languagesPreferences[i]))
                {
                    // The case-insensitive comparer makes the title-cased key update the existing
                    // entry and not add a new one.
                    dictOfLanguages[CultureInfo.InvariantCulture.TextInfo.ToTitleCase(languagesPreferences[i])] = true;
                }
            }
            dictOfLanguages[DefaultSearchLanguage] |= !dictOfLanguages.ContainsValue(true);

            ChangeLanguageTexts();
            UpdateSearchLanguagesText();
        }

        private void OpenLanguagesPopup()
        {
            MonoBehaviourSingleton<GuiManager>.Instance.ShowLanguagePopup(dictOfLanguages, HandleReceivedCurrentSelectedLanguages);
        }

        /// <summary>
        /// The popup's dictionary replaces the current one outright, then is saved and applied.
        /// </summary>
        private void HandleReceivedCurrentSelectedLanguages(Dictionary<string, bool> dictOfSelectedLanguages)
        {
            dictOfLanguages = dictOfSelectedLanguages;

            ChangeLanguageTexts();
            UpdateSearchLanguagesText();
        }

        /// <summary>
        /// Saves the selected names in lower case and applies them. For example, Hindi and Tamil on
        /// give the preference "hindi,tamil" and the text "hindi, tamil". If "All" is among the
        /// selected names, the groups get ["All"] and the text is "All languages", whatever else is
        /// selected.
        /// </summary>
        private void ChangeLanguageTexts()
        {
            listOfSelectedLanguages = dictOfLanguages.Where(s => s.Value).Select(s => s.Key.ToLower()).ToList();
            PlayerPreferencesManager.DefaultLanguage = string.Join(",", listOfSelectedLanguages.ToArray());

            if (listOfSelectedLanguages.Contains(DefaultSearchLanguage.ToLower()))
            {
                SetLanguagesEnabled(new string[] { DefaultSearchLanguage });
                languagesToSearchText = "All languages";
            } else
            {
                List<string> filteredlistOfSelectedLanguages = new List<string>();
                SetLanguagesEnabled(listOfSelectedLanguages.ToArray());
                filteredlistOfSelectedLanguages.AddRange(listOfSelectedLanguages.ToArray());

                languagesToSearchText = string.Join(", ", filteredlistOfSelectedLanguages.ToArray());
            }
        }

        /// <summary>
        /// With text entered, the label reads "Results for hindi, tamil"; with an empty field it is
        /// title-cased, so "All languages" becomes "All Languages".
        /// </summary>
        private void UpdateSearchLanguagesText()
        {
            var hasTextEntered = !string.IsNullOrEmpty(SearchInputField.text);
            if (hasTextEntered)
            {
                SelectedLanguagesText.text = "Results for " + languagesToSearchText;
            }
            else 
            {
                SelectedLanguagesText.text = CultureInfo.InvariantCulture.TextInfo.ToTitleCase(languagesToSearchText);
            }
        }

        /// <summary>
        /// Applies the same language filter to every category group and to Albums.
        /// </summary>
        private void SetLanguagesEnabled(string[] whichLanguagesSelected)
        {
            for (int index = 0; index < Enum.GetValues(typeof(WorldSearchSubCategories)).Length; index++)
            {
                string key = Enum.GetName(typeof(WorldSearchSubCategories), index);
                GetGroupByID(key).LanguagesToDisplay = whichLanguagesSelected;
            }
            GetGroupByID(Albums).LanguagesToDisplay = whichLanguagesSelected;

            // When the panel is hidden the filters are set but the list is not reloaded.
            if (isDisplaying)
            {
                CheckWorldSearchSubCategoriesGroupElementsFilteredList();
                ReloadCurrentList(DisplayLoadType.RELOAD);
            }
        }
        #endregion

        #region Request
        protected override void HandleObjectGenerated(DisplayObject display)
        {
            base.HandleObjectGenerated(display);

            // The request button is recognised by its parent group ID. Its listeners are cleared
            // before adding, so each generation leaves one click handler.
            if (display.Data.DisplayType == DisplayObjectType.CUSTOM_OBJECT && display.Data.ParentGroup.ID == RequestButton)
            {
                display.GetComponentInChildren<Button>(true).onClick.RemoveAllListeners();
                display.GetComponentInChildren<Button>(true).onClick.AddListener(ChangeToRequestSongPanel);
                // The animation needs results on screen and internet; the flag then stops it from
                // replaying until the next list change.
                if (hasToPlayButtonAnimation && currentSearchState == SearchState.Results && MonoBehaviourSingleton<GuiManager>.Instance.IsInternetUp)
                {
                    hasToPlayButtonAnimation = false;
                    display.GetComponent<RequestSongButton>().ResetAnimation();
                }
            }
        }

        private void ChangeToRequestSongPanel()
        {
            RequestSongPanel panel = mainPanel.GetDisplay(MainPanel.MainPanelState.RequestSong) as RequestSongPanel;
            // Opens the request panel with an empty text and records the current group and state
            // as where the user came from.
            panel.AssignText(string.Empty);

            panel.PreviousGroupID = currentGroupID;
            panel.PreviousMainPanelState = mainPanel.GetCurrentState();

            mainPanel.ChangeDisplayState(MainPanel.MainPanelState.RequestSong);
        }

        /// <summary>
        /// Enabled only in the Results state with internet up. Returns whether the flag flipped, so
        /// callers can skip a reload.
        /// </summary>
        private bool UpdateRequestButtonState()
        {
            DisplayGroup group = GetGroupByID(RequestButton);

            bool previousState = group.Enabled;

            group.Enabled = currentSearchState == SearchState.Results && MonoBehaviourSingleton<GuiManager>.Instance.IsInternetUp;

            return previousState != group.Enabled;
        }
        #endregion

        #region World Search Subcategories
        /// <summary>
        /// Enables each result group when its list, filtered by language with an empty search term,
        /// still has items. Returns true if any group's Enabled flag changed.
        /// </summary>
        private bool CheckWorldSearchSubCategoriesGroupElementsFilteredList()
        {
            bool hasChangedAnyGroup = false;
            bool previousGroupState = false;
            for (int index = 0; index < Enum.GetValues(typeof(WorldSearchSubCategories)).Length; index++)
            {
                string key = Enum.GetName(typeof(WorldSearchSubCategories), index);
                DisplayGroup group = GetGroupByID(key);

                previousGroupState = group.Enabled;

                group.Enabled = group.GetFilteredListOfDatasByLanguageAndSearchTerm(string.Empty).Count > 0;

                if (previousGroupState != group.Enabled) hasChangedAnyGroup = true;
            }

            DisplayGroup albumGroup = GetGroupByID(Albums);
            previousGroupState = albumGroup.Enabled;
            albumGroup.Enabled = albumGroup.GetFilteredListOfDatasByLanguageAndSearchTerm(string.Empty).Count > 0;
            if (previousGroupState != albumGroup.Enabled) hasChangedAnyGroup = true;

            return hasChangedAnyGroup;
        }

        /// <summary>
        /// Empties and disables every result group. A group counts as changed if it had data or was
        /// enabled, so clearing already-empty groups reports false and the caller skips the reload.
        /// </summary>
        private bool ClearWorldSearchSubCategoriesGroupDatas()
        {
            bool hasChangedAnyGroup = false;

            for (int index = 0; index < Enum.GetValues(typeof(WorldSearchSubCategories)).Length; index++)
            {
                string key = Enum.GetName(typeof(WorldSearchSubCategories), index);
                DisplayGroup group = GetGroupByID(key);

                if (group.ListOfDisplayDatas.Count > 0 || group.Enabled)
                    hasChangedAnyGroup = true;

                group.ListOfDisplayDatas = new List<IDisplayData>();
                group.Enabled = false;
            }

            DisplayGroup albumGroup = GetGroupByID(Albums);
            if (albumGroup.ListOfDisplayDatas.Count > 0 || albumGroup.Enabled)
                hasChangedAnyGroup = true;

            albumGroup.ListOfDisplayDatas = new List<IDisplayData>();
            albumGroup.Enabled = false;

            return hasChangedAnyGroup;
        }
        #endregion

        #region Logout
        public override void HandleLogout()
        {
            // Resets the search text, previousSearch, the inherited searchTerm and the state
            // before the base logout runs.
            SearchInputField.text = string.Empty;
            previousSearch = string.Empty;
            searchTerm = string.Empty;
            currentSearchState = SearchState.NoRequestMade;

            base.HandleLogout();
        }
        #endregion
    }
}

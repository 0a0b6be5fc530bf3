/*
 * Drives the main menu by switching between display sub-panels (home, library, requests, search,
 * lessons, request song) inside the current layout. It also routes event-bus messages to those
 * panels. Setup must run before Open: it sets the static Instance, subscribes to the bus and fills
 * the dictionary of panels keyed by their PanelType. currentState picks the panel to show, and its
 * integer value indexes the bottom-bar button arrays. Open chooses a start state when none is set,
 * reloads the current panel and runs a version check once per login. Logout resets that state so
 * the next Open starts over.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using BriraTix.Utility;
using UnityEngine;
using briraTix.Login;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.MonoHelpers;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;
using Debug = UnityEngine.Debug;

namespace briraTix.Dalnodex.Ui
{
	public class MainPanel : BasePanel, InternetConnectionPanelInterface, EscapePossibleInterface, IEventListener<OnSendPlayedFullSong>, IEventListener<OnSendDisplayResults>,
		IEventListener<OnRequestChangeFavorite>, IEventListener<OnRequestLogout>, IEventListener<OnSendFulfilled>,
		IEventListener<OnSongRequestSuccess>, IEventListener<OnUpvoteRequestSuccess>, IEventListener<OnSendPlaybackStarted>,
		IEventListener<OnNotificatedSeenNewRequests>, IEventListener<OnSyncFinished>, IEventListener<OnSyncLanguagesFinished>
	{
		/// <summary>
		/// HomePage through Lessons map to indices 0–4 of bottomBarButtons and bottomBarActivated;
		/// RequestSong and None are skipped when restoring or highlighting buttons.
		/// </summary>
		public enum MainPanelState { HomePage, Library, Requests, Search, Lessons, RequestSong, None }

		/// <summary>
		/// Tracks the current state.  Since we could be handling multiple requests generated from 
		/// multiple places, we need to control which response to paint.
		/// </summary>
		private MainPanelState currentState = MainPanelState.None;

		/// <summary>
		/// Both properties read through GuiManager on every access, so they follow whichever layout
		/// is current.
		/// </summary>
		public LayoutChooser layoutChooser { get { return GuiManager.Instance.Layout; } }
		public MainMenuLayoutBase currentLayout { get { return layoutChooser.CurrentLayout; } }

		public DalnodexViewScrollerController DalnodexViewScroller;

		// returns true if the whole app is exitting
		public static bool Exitting { get { return Instance.exitting; } }
		private static MainPanel Instance;

		[SerializeField]
		private DalnodexViewScrollerController scrollController;

		[SerializeField]
		private GameObject ReconnectGO;

		/// <summary>
		/// Last known connectivity; InternetConnectionStatusChanged compares against it so panels
		/// are only notified on an actual change.
		/// </summary>
		private bool internetIsUp = true;

		private Dictionary<MainPanelState, DisplayPanel> dictOfDisplayPanels =
			new Dictionary<MainPanelState, DisplayPanel>();
		/// <summary>
		/// Set by OnApplicationQuit; once true, incoming display results are ignored.
		/// </summary>
		private bool quitting = false;
		/// <summary>
		/// Lets the version check run once per login; logout sets it back to true.
		/// </summary>
		private bool firstOpen = true;
		/// <summary>
		/// Guards the auto-login so it is posted at most once until a sync result resets it.
		/// </summary>
		private bool hasLoggedWithInternetConnected;
		/// <summary>
		/// True after Close or logout, false again on Open.
		/// </summary>
		private bool exitting;

		public override void Awake()
		{
			base.Awake();

			// Points the serialized scroll controller at the current layout's body scroller.
			scrollController.scroller = currentLayout.body;
		}

		public override void Setup()
		{
			Instance = this;

			EventBus.Instance.Subscribe(this);

			SetupSubDisplayPanels();
		}

		private void SetupSubDisplayPanels()
		{
			// Includes inactive panels. Add throws if two panels share a PanelType, and the
			// HomePage lines below throw if no HomePage panel exists.
			dictOfDisplayPanels = new Dictionary<MainPanelState, DisplayPanel>();
			var displayPanels = currentLayout.GetComponentsInChildren<DisplayPanel>(true);

			// Hack to avoid content size fitters to size when scene is openening
			currentLayout.bottomLessonsPanel.SetActive(true);
			for (var i =0; i< displayPanels.Length; i++)
			{
				dictOfDisplayPanels.Add(displayPanels[i].PanelType, displayPanels[i]);
				displayPanels[i].Setup(this);
			}

			dictOfDisplayPanels[MainPanelState.HomePage].OnEnteringGroup = HandleHomeEnterGroup;
			dictOfDisplayPanels[MainPanelState.HomePage].OnLeavingGroup = HandleHomeLeaveGroup;
		}

		public override void Open()
		{
			base.Open();
			AudioManager.PreloadAllSFX();
			exitting = false;

			internetIsUp = GuiManager.Instance.IsInternetUp;
			// Opening offline consumes firstOpen, so the version check is skipped until the next
			// logout.
			if (firstOpen && !internetIsUp)
				firstOpen = false;

			// since we only want the lessons page to show once when we open up with lessons         
			//See if we're at the start of the application
			if (currentState == MainPanelState.None)
			{
				// Enrollment in private classes wins even when offline; otherwise an offline start
				// goes to Library and an online one to HomePage.
				MainPanelState state = MainPanelState.HomePage;
				if (GuiManager.Instance.UserProfile.EnrolledInPrivateClasses)
				{
					state = MainPanelState.Lessons;
				}
				else if (!GuiManager.Instance.IsInternetUp)
				{
					state = MainPanelState.Library;
				}

				ChangeDisplayState(state, true);
			}

			// currentState must have a panel in the dictionary here, or the indexer throws.
			dictOfDisplayPanels[currentState].UpdateMenuPanelHeaderForCurrentGroupDisplay();
			// Normal reload will load all cells and scroll at 0. This will keep the position
			dictOfDisplayPanels[currentState].ReloadCurrentList(DisplayLoadType.BACK_FROM_PLAYBACK);

			ScreenHelper.ForcePortrait();
			ScreenTransition.Instance.FadeIn();
			if (firstOpen && GuiManager.Instance.IsInternetUp)
			{
				Version newestAppVersion = new Version(GuiManager.Instance.UserProfile.NewestVersion);
				Version lastAppVersion = new Version(GuiManager.Instance.UserProfile.LastNewestVersion);

				firstOpen = false;

				// Version compares numerically by component, so "1.10" is newer than "1.9" and
				// triggers the event; the constructor throws on a null or malformed string.
				if (newestAppVersion.CompareTo(lastAppVersion) > 0)
				{
					this.PostEvent(new OnUserLoggedWithUpdatedVersion());
				}
			}
		}

		public override void Close()
		{
			base.Close();
			exitting = true;
			// Thumbnails are unloaded whenever the panel closes.
			ThumbnailCache.Unload();
		}

		#region EventBus
		void IEventListener<OnSendPlaybackStarted>.HandleEvent(OnSendPlaybackStarted message)
		{
			// Played history is requested only while online.
			if (DataManager.Instance.IsInternetConnected)
			{
				this.PostEvent(new OnRequestPlayedHistory());
			}
		}

		void IEventListener<OnSyncLanguagesFinished>.HandleEvent(OnSyncLanguagesFinished message)
		{
			// The Search panel may be absent, hence the check; the cast assumes it is a
			// SearchDisplayPanel.
			if (dictOfDisplayPanels.ContainsKey(MainPanelState.Search))
			{
				((SearchDisplayPanel)dictOfDisplayPanels[MainPanelState.Search]).UpdateLanguagesList(message.ListOfLanguages);
			}
		}

		void IEventListener<OnSendDisplayResults>.HandleEvent(OnSendDisplayResults message)
		{
			if (quitting)
			{
				return;
			}

			// Routes results by search type to the panel that shows them.
			switch (message.SearchType)
			{
				case SearchTypes.RecentlyAdded:
				case SearchTypes.Popular:
				case SearchTypes.Jingles:
				case SearchTypes.BGM:
				case SearchTypes.BeginnerSongs:
				case SearchTypes.AllTags:
				case SearchTypes.AllPopular:
				case SearchTypes.AllRecentlyAdded:
				case SearchTypes.Genres:
				case SearchTypes.GenresSongs:
				case SearchTypes.GenresTopSongs:
					dictOfDisplayPanels[MainPanelState.HomePage].HandleReceiveDisplayObjectDatas(message);
					break;

				case SearchTypes.Classes:
				case SearchTypes.Lesson:
				case SearchTypes.LocalLessons:
					dictOfDisplayPanels[MainPanelState.Lessons].HandleReceiveDisplayObjectDatas(message);
					break;

				case SearchTypes.RequestAllFullfilledSongs:
					// Shows the request notification badge if any fulfilled USER_SONG has not been
					// notified yet, stopping at the first one. The Requests panel receives the
					// message even when the list is empty.
					if (message.DictOfDisplayDatas != null && message.DictOfDisplayDatas.ContainsKey(DisplayObjectType.USER_SONG) &&
						message.DictOfDisplayDatas[DisplayObjectType.USER_SONG].Count > 0)
					{
						bool hasNewFulfilledSong = false;

						for (int i = 0; i < message.DictOfDisplayDatas[DisplayObjectType.USER_SONG].Count; i++)
						{
							UserSong songInfo = (UserSong)message.DictOfDisplayDatas[DisplayObjectType.USER_SONG][i];
							if (!songInfo.hasBeenNotifiedIfRequested)
							{
								hasNewFulfilledSong = true;
								break;
							}
						}

						if (hasNewFulfilledSong)
						{
							currentLayout.requestNoficationWarning.SetActive(true);
						}
					}
					dictOfDisplayPanels[MainPanelState.Requests].HandleReceiveDisplayObjectDatas(message);
					break;

				case SearchTypes.Favorites:
				case SearchTypes.Library:
				case SearchTypes.StoredSongs:
					dictOfDisplayPanels[MainPanelState.Library].HandleReceiveDisplayObjectDatas(message);
					break;
				case SearchTypes.World:
				case SearchTypes.WorldSearchRequests:
					dictOfDisplayPanels[MainPanelState.Search].HandleReceiveDisplayObjectDatas(message);
					break;
				case SearchTypes.UsersRequests:
				case SearchTypes.TrendingRequests:
					dictOfDisplayPanels[MainPanelState.Requests].HandleReceiveDisplayObjectDatas(message);
					break;

				case SearchTypes.UserFastTrackedRequests:
					dictOfDisplayPanels[MainPanelState.Requests].HandleReceiveDisplayObjectDatas(message);
					break;
				case SearchTypes.RecentlyPlayedHistory:
					dictOfDisplayPanels[MainPanelState.Library].HandleReceiveDisplayObjectDatas(message);
					break;
				case SearchTypes.LibraryAlbums:
					dictOfDisplayPanels[MainPanelState.Library].HandleReceiveDisplayObjectDatas(message);
					break;
				// Unknown search types are logged and still handed to the Search panel.
				default:
					Debug.LogError("We should NOT be getting a SearchType of [" + message.SearchType + "]");
					dictOfDisplayPanels[MainPanelState.Search].HandleReceiveDisplayObjectDatas(message);
					break;
			}

			// The reconnect indicator is refreshed after every result.
			ReconnectGO.SetActive(!internetIsUp);
		}

		/// <summary>
		/// The cast assumes the Requests panel is a RequestsDisplayPanel.
		/// </summary>
		void IEventListener<OnSongRequestSuccess>.HandleEvent(OnSongRequestSuccess message)
		{
			((RequestsDisplayPanel)dictOfDisplayPanels[MainPanelState.Requests]).UpdateAllRequests();
		}

		/// <summary>
		/// An upvote refreshes all requests and re-runs the similar-requests search in the
		/// RequestSong panel.
		/// </summary>
		void IEventListener<OnUpvoteRequestSuccess>.HandleEvent(OnUpvoteRequestSuccess message)
		{
			((RequestsDisplayPanel)dictOfDisplayPanels[MainPanelState.Requests]).UpdateAllRequests();
			((RequestSongPanel)dictOfDisplayPanels[MainPanelState.RequestSong]).FireRequestForSearchSimilarRequests();
		}

		void IEventListener<OnSendFulfilled>.HandleEvent(OnSendFulfilled message)
		{
			((RequestsDisplayPanel)dictOfDisplayPanels[MainPanelState.Requests]).UpdateAllRequests();
		}

		void IEventListener<OnNotificatedSeenNewRequests>.HandleEvent(OnNotificatedSeenNewRequests message)
		{
			// Hides the request notification badge once the new requests have been seen.
			if (currentLayout.requestNoficationWarning.activeSelf)
			{
				currentLayout.requestNoficationWarning.SetActive(false);
			}
		}

		void IEventListener<OnRequestLogout>.HandleEvent(OnRequestLogout message)
		{
			// Resetting these makes the next Open pick a start state again and re-run the version
			// check.
			exitting = true;
			firstOpen = true;
			currentState = MainPanelState.None;
			
			// Each panel is cleared before its logout handling runs.
			foreach (var panel in dictOfDisplayPanels)
			{
				panel.Value.Clear();
				panel.Value.HandleLogout();
			}

            // Restores every bottom-bar button to its unselected look; bottomBarActivated must be
            // at least as long as bottomBarButtons.
            for (var i = 0; i < currentLayout.bottomBarButtons.Length; i++)
            {
                currentLayout.bottomBarButtons[i].SetActive(true);
                currentLayout.bottomBarActivated[i].SetActive(false);
			}
		}

		void IEventListener<OnRequestChangeFavorite>.HandleEvent(OnRequestChangeFavorite message)
		{
			foreach (var panel in dictOfDisplayPanels)
			{
				// Every panel gets the favorite change, whether or not it is showing.
				panel.Value.HandleFavorite(message);
			}
		}

		void IEventListener<OnSendPlayedFullSong>.HandleEvent(OnSendPlayedFullSong message)
		{
			// Only lesson songs are forwarded to the panels.
			if (message.Song.SongInfo.IsLessonFlag)
			{
				foreach (var panel in dictOfDisplayPanels)
				{
					panel.Value.HandleCompletedSong(message.Song);
				}
			}
		}

		void IEventListener<OnSyncFinished>.HandleEvent(OnSyncFinished message)
		{
			// The stored result decides whether InternetConnectionStatusChanged attempts an
			// auto-login.
			hasLoggedWithInternetConnected = DataManager.Instance.VerifyInternetConnection();
		}
		#endregion EventBus

		public MainPanelState GetCurrentState()
		{
			return currentState;
		}

		public DisplayPanel GetDisplay(MainPanelState targetState)
		{
			// Throws KeyNotFoundException for a state with no panel, such as None.
			return dictOfDisplayPanels[targetState];
		}

		/// <summary>
		/// Example going from Library to Search: index 1 gets its plain button back and index 3
		/// gets its activated look. The Library panel is hidden and the Search panel shown,
		/// optionally opening startGroupInsideState.
		/// </summary>
		public void ChangeDisplayState(MainPanelState p_whichState, bool instant = false, string startGroupInsideState = null)
		{

			// Verify if internet is connected on user changes menus
			DataManager.Instance.VerifyInternetConnection();

			// In landscape, the bars are hidden only on HomePage.
			if (layoutChooser.IsLandscapeLayout())
			{
				((MainMenuLandscapeLayout)currentLayout).SetBarsActive(p_whichState != MainPanelState.HomePage);
			}
			
			// The previous state's button is restored only if it had one.
			if (currentState != MainPanelState.None && currentState != MainPanelState.RequestSong)
            {				
				currentLayout.bottomBarButtons[(int) currentState].SetActive(true);
                currentLayout.bottomBarActivated[(int) currentState].SetActive(false);
			}

			if (dictOfDisplayPanels.ContainsKey(currentState))
			{
				dictOfDisplayPanels[currentState].Hide();
			}

			currentState = p_whichState;

			
			// RequestSong has no button of its own; in portrait it hides the whole bottom bar
			// instead.
			if (currentState != MainPanelState.RequestSong)
            {
				currentLayout.bottomBarButtons[(int) currentState].SetActive(false);
                currentLayout.bottomBarActivated[(int) currentState].SetActive(true);

				ReconnectGO.SetActive(!internetIsUp);
            } else if (layoutChooser.IsPortraitLayout())
            {
                ActiveBottomBar(false);
            }

			if (dictOfDisplayPanels.ContainsKey(currentState))
			{
				dictOfDisplayPanels[currentState].Show(startGroupInsideState);
			}

			// Every state change re-requests fulfilled user songs while online.
			if (DataManager.Instance.IsInternetConnected)
			{
				this.PostEvent(new OnRequestFulfiledUserSongs());
			}
		}

        public void ActiveBottomBar(bool active)
        {
            currentLayout.bottomBarLayoutElement.gameObject.SetActive(active);
        }

		/// <summary>
		/// Entering the "Home" group in landscape hides the bars; leaving it shows them again.
		/// </summary>
		private void HandleHomeEnterGroup(string groupName)
		{
			if (groupName == "Home" && layoutChooser.IsLandscapeLayout())
			{
				((MainMenuLandscapeLayout)currentLayout).SetBarsActive(false);
			}
		}

		private void HandleHomeLeaveGroup(string groupName)
		{
			if (groupName == "Home" && layoutChooser.IsLandscapeLayout())
			{
				((MainMenuLandscapeLayout)currentLayout).SetBarsActive(true);
			}
		}

		public void Escape()
		{
			// Delegated to the current panel's hardware back handling.
			dictOfDisplayPanels[currentState].HandleHardwareBackButton();
		}

		public void OnBackButton()
		{
			dictOfDisplayPanels[currentState].OnBackButtonPressed();
			// Back on HomePage in landscape hides the bars again after the panel handles the
			// press.
			if (layoutChooser.IsLandscapeLayout() && currentState == MainPanelState.HomePage)
			{
				((MainMenuLandscapeLayout)currentLayout).SetBarsActive(false);
			}
		}

		public void InternetConnectionStatusChanged(bool p_isInternetUp)
		{
			string serverToken;
			string serverId;
			SocialNetwork serverNetwork;
			// The first time internet comes up with stored login data, an auto-login is posted,
			// carrying the stored token in Email and the id in Password.
			if (hasLoggedWithInternetConnected == false && p_isInternetUp && AutoLoginData.Get(out serverToken, out serverId, out serverNetwork))
			{
				hasLoggedWithInternetConnected = true;
				EventBus.Instance.PostEvent(new OnRequestAutoLogin() { Email = serverToken, Password = serverId, WhichNetwork = serverNetwork });
			}

			// Only a real change notifies every panel and toggles the reconnect indicator.
			if (internetIsUp != p_isInternetUp)
			{
				internetIsUp = p_isInternetUp;

				foreach (var panel in dictOfDisplayPanels)
				{
					panel.Value.HandleChangedInternetStatus(internetIsUp, true);
				}

				ReconnectGO.SetActive(!internetIsUp);
			}
		}

		/// <summary>
		/// Starts Logout Process from Dev Menu
		/// </summary>
		[UsedImplicitly]
		public void ButtonForceLogout()
		{
			// The logout event is posted before the login panel is activated exclusively.
			this.PostEvent(new OnRequestLogout());
			GuiManager.Instance.ActivateExclusivePanel(PanelType.Login);
		}

		/// <summary>
		/// Starts Login Process from Dev Menu
		/// </summary>
		[UsedImplicitly]
		public void ReLogIn()
		{
			// Only verifies the connection; any login follows from the resulting status change.
			DataManager.Instance.VerifyInternetConnection();
		}
		[UsedImplicitly]
		void OnApplicationQuit()
		{
			quitting = true;
		}

		[UsedImplicitly]
		public void HomePageButtonPressed()
		{
            ChangePanelState(MainPanelState.HomePage);
		}

		[UsedImplicitly]
		public void LibraryButtonPressed()
		{
            ChangePanelState(MainPanelState.Library);
		}

		[UsedImplicitly]
		public void SearchButtonPressed()
		{
            ChangePanelState(MainPanelState.Search);
		}

		[UsedImplicitly]
		public void RequestsButtonPressed()
		{
            ChangePanelState(MainPanelState.Requests);
		}

		[UsedImplicitly]
		public void LessonsButtonPressed()
		{
            ChangePanelState(MainPanelState.Lessons);
		}

        private void ChangePanelState(MainPanelState state)
        {
            // Pressing the current tab does nothing, whereas ChangeDisplayState always hides and
            // re-shows the panel.
            if (currentState != state)
            {
                ChangeDisplayState(state);
            }
		}
	}
}

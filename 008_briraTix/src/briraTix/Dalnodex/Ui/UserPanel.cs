/*
 * Drives the profile screen: account details, the auto-login toggle, the subscription card and a
 * week-by-week statistics view with navigation and CSV export. Open resets and hides the
 * statistics, then posts a statistics request on the event bus. InitializeSongsStatistics reads
 * UserSongsStatisticsStatus from the UserProfile, sorts the weeks and shows one through GoToWeek.
 * GoToWeek recycles the pooled week bars and topic objects before refilling them, and only Open's
 * reset clears the remembered topic colors.
 */
using System;
using JetBrains.Annotations;
using briraTix.Login;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Utilities;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
	public class UserPanel : BasePanel, EscapePossibleInterface
	{
		private static readonly string UserPanelHeader = "Profile";
				
		[SerializeField]
		private SubscriptionProfileView SubscriptionView;

		[SerializeField]
		private Text UserNameText;

		[SerializeField]
		private Text UserEmailText;

		[SerializeField]
		private Image UserProfileImage;

		[SerializeField]
		private GameObject CheckedImage;

		[SerializeField]
		private GameObject ChancelledImage;

		[SerializeField]
		private GameObject ChangePasswordGameObject;

		[SerializeField]
		private GameObject AutoLoginGameObject;

		[SerializeField]
		private GameObject LegalGameObject;

		[SerializeField]
		private Text LogOutInText;

		[SerializeField]
		private WeekInfo weekInfo;

		[SerializeField]
		private TopicInfo topicInfo;

		[SerializeField]
		private GameObject badge;

		[SerializeField]
		private Text weekStartDateText;

		[SerializeField]
		private Text weekEndDateText;

		[SerializeField]
		private Text totalTimeText;

		[SerializeField]
		private Text previousBestText;

		[SerializeField]
		private Button previousWeekButton;

		[SerializeField]
		private Button nextWeekButton;

		[SerializeField]
		private Button exportCSV;

		/// <summary>
		/// Index into userWeeksList of the week on screen.
		/// </summary>
		private int currentWeek;

		private List<WeekStatusData> userWeeksList = new List<WeekStatusData>();

		public override void Setup()
		{
			base.Setup();
			// Each call adds another set of listeners, so one click runs a handler once for every
			// Setup call.
			EventBus.Instance.Subscribe(this);
			previousWeekButton.onClick.AddListener(GoToPreviousWeek);
			nextWeekButton.onClick.AddListener(GoToNextWeek);
            exportCSV.onClick.AddListener(ExportCSV);
		}

		public override void Open()
		{
			base.Open();
            MonoBehaviourSingleton<LoadingOverlay>.Instance.Hide(string.Empty, "Searching"); 
			MonoBehaviourSingleton<LoadingOverlay>.Instance.Hide(string.Empty, "Loading"); 
            
            // ResetStatisticsData recycles without clearing colors and sets the buttons to next
            // disabled, previous enabled. The second call passes true to wipe topic colors, so
            // colors are picked again each time the panel opens.
            ResetStatisticsData();
            RecycleStatistics(true);
            
			// CheckedImage shows when UserLoggedOut is false and ChancelledImage when it is true;
			// ToggleAutoLogin flips the same flag.
			ChancelledImage.SetActive(PlayerPreferencesManager.UserLoggedOut);
			CheckedImage.SetActive(!PlayerPreferencesManager.UserLoggedOut);
            
            MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<MenuPanel>(PanelType.MenuPanel).AdjustHeading(UserPanelHeader);

			// Change password is offered only for accounts with no social-network login and only
			// while online; the legal entry also needs a connection.
			ChangePasswordGameObject.SetActive(PlayerPreferencesManager.LastLoginSocialNetwork == SocialNetwork.NONE && MonoBehaviourSingleton<GuiManager>.Instance.IsInternetUp);
			LegalGameObject.SetActive(MonoBehaviourSingleton<GuiManager>.Instance.IsInternetUp);

			// Name and email stay empty when nobody is logged in. A Facebook login shows a label
			// in place of an address.
			UserNameText.text = Login.LoginInterface.Instance.UserLoggedIn ? $"{MonoBehaviourSingleton<GuiManager>.Instance.UserProfile.FirstName} {MonoBehaviourSingleton<GuiManager>.Instance.UserProfile.LastName}" : string.Empty;
			UserEmailText.text = string.Empty;
			if (Login.LoginInterface.Instance.UserLoggedIn)
			{
                
				if (PlayerPreferencesManager.LastLoginSocialNetwork == SocialNetwork.FACEBOOK)
				{   
					UserEmailText.text = "Logged in with Facebook";
				}
				else
				{
					UserEmailText.text = MonoBehaviourSingleton<GuiManager>.Instance.UserProfile.Email;
				}
			}
            
            // Statistics are not drawn here. The request goes out as an event, and the week view
            // stays hidden until InitializeSongsStatistics runs.
            CheckSyncStatisticsStatus();
			
			SubscriptionView.UpdateSubscriptionStatus(MonoBehaviourSingleton<GuiManager>.Instance.UserProfile);
		}

        private void RecycleStatistics(bool clearColors = false)
        {
            weekStartDateText.text = string.Empty;
            weekEndDateText.text = string.Empty;
            totalTimeText.text = "0";
            previousBestText.text = "0";
            badge.SetActive(false);
            weekInfo.gameObject.SetActive(false);
            topicInfo.gameObject.SetActive(false);
            
            weekInfo.Recycle();
            topicInfo.RecycleAndCleanColors(clearColors);
        }

        private void ResetStatisticsData()
        {
            RecycleStatistics();
            
            nextWeekButton.interactable = false;
            previousWeekButton.interactable = true;
        }

        private void CheckSyncStatisticsStatus()
        {
	        this.PostEvent(new OnRequestUserSongsStatistics());
        }
        
        public void InitializeSongsStatistics()
        {
	        userWeeksList.Clear();
            RecycleStatistics();

            // Sorting by WeekID descending puts the highest WeekID at index 0. The view then
            // starts at the last index, the lowest WeekID, and GoToPreviousWeek moves toward index
            // 0.
            userWeeksList = MonoBehaviourSingleton<GuiManager>.Instance.UserProfile.UserSongsStatisticsStatus.OrderByDescending(f => f.WeekID).ToList();
            // An empty list leaves everything hidden, as set by the RecycleStatistics call above.
            if (userWeeksList == null || userWeeksList.Count == 0) return;
            
            // With a single week, the previous button stays enabled from Open's reset, but
            // clicking it does nothing since currentWeek is already 0.
            currentWeek = userWeeksList.Count - 1;

            GoToWeek(currentWeek);
        }

        /// <summary>
        /// Button states are recomputed from the new index. For example, with three weeks, moving
        /// from 2 to 1 enables next and keeps previous on, and moving on to 0 disables previous.
        /// </summary>
        private void GoToPreviousWeek()
        {
            if (currentWeek > 0)
            {
                currentWeek--;
                nextWeekButton.interactable = true;
                previousWeekButton.interactable = currentWeek > 0;

                GoToWeek(currentWeek);
            }
        }

        private void GoToNextWeek()
        {
            // Mirror of GoToPreviousWeek: previous is re-enabled and next turns off on reaching
            // the last index.
            if (currentWeek < userWeeksList.Count - 1)
            {
                currentWeek++;
                previousWeekButton.interactable = true;
                nextWeekButton.interactable = currentWeek < userWeeksList.Count - 1;

                GoToWeek(currentWeek);
            }
        }

        private void GoToWeek(int weekIndex)
        {
            // Every switch returns the previous week's segments and topic rows to the pool; topic
            // colors survive because clearColors defaults to false.
            RecycleStatistics();

            weekStartDateText.text = userWeeksList[weekIndex].WeekStartDate.ToString("MMM dd yyyy");
            weekEndDateText.text = userWeeksList[weekIndex].WeekEndDate.ToString("MMM dd yyyy");
            totalTimeText.text = userWeeksList[weekIndex].TotalTime > 0 ? Utilities.Utilities.SplitTimeInHourAndMinute(userWeeksList[weekIndex].TotalTime) : "0";
            previousBestText.text = userWeeksList[weekIndex].PreviousBestTime > 0 ? Utilities.Utilities.SplitTimeInHourAndMinute(userWeeksList[weekIndex].PreviousBestTime) : "0";
            badge.SetActive(userWeeksList[weekIndex].Badge);
            
            weekInfo.InitializeWeekTable(userWeeksList[weekIndex]);
            // The table is filled even for a week with zero total time and then hidden.
            weekInfo.gameObject.SetActive(userWeeksList[weekIndex].TotalTime > 0);
            
            if (userWeeksList[weekIndex].ListOfTopicsData.Count == 0)
            {
                topicInfo.gameObject.SetActive(false);
            }
            else
            {
                topicInfo.gameObject.SetActive(true);
                topicInfo.InitializeTopicInformations(userWeeksList[weekIndex]);
            }
        }

        private void ExportCSV() {

            // Offline mode makes the button do nothing. Online, the callback calls
            // SetSyncBlocker(false) on both outcomes and shares the file at path only on success.
            if (!DataManager.Instance.OfflineMode) {
                MonoBehaviourSingleton<Blocker>.Instance.Show("Getting data", null);
                DataManager.Instance.GetUserStatsCSV( MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, (bool success, string path) => {
                    MonoBehaviourSingleton<Blocker>.Instance.SetSyncBlocker(false);
                    if(success) {
                        string shareTitle = "Export";
                        string shareBody = "Export Stats!";
                        ShareFile.Share(path, shareTitle, shareBody);
                        Debug.Log(" ExportCSV: return from DM with CSV path  Success " + path);
                    }else {
                        Debug.Log(" ExportCSV: return from DM with CSV path Failure  ");
                    }
                });
            }
        }

		public void Escape()
		{
			// Leaves the profile by making the main and menu panels the only active ones.
			MonoBehaviourSingleton<GuiManager>.Instance.ActivateExclusivePanel(new[] { PanelType.MainPanel, PanelType.MenuPanel });
		}

		public void AssignUserImage(Texture2D p_userImage)
		{
			// The sprite covers the whole texture with a centered pivot.
			UserProfileImage.sprite = Sprite.Create(p_userImage, new Rect(0, 0, p_userImage.width, p_userImage.height), new Vector2(0.5f, 0.5f));
		}

		[UsedImplicitly]
		public void LogoutButton()
		{
			this.PostEvent(new OnRequestLogout());
			// The fraud-panel flag is reset before the login panel becomes the only active one.
			MonoBehaviourSingleton<GuiManager>.Instance.HasDisplayedFraudulentPanelAlready = false;
			MonoBehaviourSingleton<GuiManager>.Instance.ActivateExclusivePanel(new[] { PanelType.Login });
		}

		[UsedImplicitly]
		public void ChangePasswordButton()
		{
			MonoBehaviourSingleton<GuiManager>.Instance.ActivateExclusivePanel(new[] { PanelType.ChangePasswordPanel, PanelType.MenuPanel });
		}

		[UsedImplicitly]
		public void ToggleAutoLogin()
		{
			PlayerPreferencesManager.UserLoggedOut = !PlayerPreferencesManager.UserLoggedOut;
			ChancelledImage.SetActive(PlayerPreferencesManager.UserLoggedOut);
			CheckedImage.SetActive(!PlayerPreferencesManager.UserLoggedOut);
		}

		[UsedImplicitly]
		public void ButtonClearCache()
		{
            ModalYesNoPanel.Show("Clear Cache",
                                 "Are you sure you want to clear the application cache?",
                                 "Yes",
                                 "No",
                                 (yes) => {
                                     if (yes) {
                                         // The cache is cleared only on "Yes", and the
                                         // confirmation appears after CacheClearer.Run returns.
                                         CacheClearer.Run();
                                         ModalPanel.Show("Clear Cache", "Application cache was cleared!", null);
                                     } 
                                 });
		}

		[UsedImplicitly]
		public void LegalButton()
		{
			// Posts a request for the legal text id before switching to the legal panel.
			this.PostEvent(new OnRequestLegalTextId());
			MonoBehaviourSingleton<GuiManager>.Instance.ActivateExclusivePanel(new[] { PanelType.LegalPanel, PanelType.MenuPanel });
		}

        [UsedImplicitly]
        public void RequestSync() {
            this.PostEvent(new OnRequestSyncData());
        }
	}
}

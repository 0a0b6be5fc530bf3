/*
 * Routes the app's request events to the controllers that carry them out. The constructor stores
 * seven controllers and then subscribes to the EventBus. Each HandleEvent turns one message into
 * calls on login, search, storage, playback, analytics, notification or in-app purchase logic.
 * Most server-facing requests go through only when loginController reports a logged-in user, and
 * they pass CurrentUserProfile as the caller; otherwise nothing happens. Practice sessions, the
 * last engagement time and the device are kept in PlayerPreferencesManager so they can be sent
 * later, mainly once a sync finishes online. The class-info, restore and subscription handlers
 * call their callback with a failure when the needed service is unavailable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.InApp;
using briraTix.Dalnodex.DalnodexAnalytics;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;
using UnityEngine;

namespace briraTix.Dalnodex.Internal
{
	public class Orchestrator : IEventListener<OnRequestOpenTab>, IEventListener<OnRequestLibraryAlbums>, IEventListener<OnSendPlayedFullSong>, IEventListener<OnRequestRestoreProducts>, IEventListener<OnRequestTabFromServer>, IEventListener<OnRequestLogin>, IEventListener<OnRequestSubscriptionPurchase>, IEventListener<OnRequestLogout>, IEventListener<OnUserLoginSuccess>, IEventListener<OnRequestAutoLogin>, IEventListener<OnRequestResetEmailPassword>, IEventListener<OnRequestChangeEmailPassword>, IEventListener<OnRequestOfflineLogin>, IEventListener<OnExperienceEnd>, IEventListener<OnSendSearchRequest>, IEventListener<OnRequestLocalStoredSongs>, IEventListener<OnRequestLibrary>, IEventListener<OnRequestPopular>, IEventListener<OnRequestRecentlyAdded>, IEventListener<OnRequestUserRequests>, IEventListener<OnRequestTrendingRequests>, IEventListener<OnSendSongRequestAddToList>, IEventListener<OnNotificatedSeenNewRequests>, IEventListener<OnSendSongRequest>, IEventListener<OnRequestAllSongTypes>, IEventListener<OnRequestChangeFavorite>, IEventListener<OnSendDisplayResults>, IEventListener<OnSendTabFromServerFinished>, IEventListener<OnSendCheckEmailAvailability>, IEventListener<OnNewUserDataSuplied>, IEventListener<OnSendPlayEnabled>, IEventListener<OnRequestFireStoredSessionsIfAny>, IEventListener<OnSendPlaybackStarted>, IEventListener<OnRequestLegalTextId>, IEventListener<OnSendMatchingRequests>, IEventListener<OnRequestSyncData>, IEventListener<OnRequestFulfiledUserSongs>, IEventListener<OnRequestSongs>, IEventListener<RegisterForNotification>, IEventListener<OnRequestPlayedHistory>, IEventListener<OnSendPlaybackPanelOpenedOrClosed>, IEventListener<OnSendPlaybackPanelDuration>, IEventListener<OnRequestCheckVersionUpdateAvailable>, IEventListener<OnRequestClassInfoDataForUser>, IEventListener<OnSyncFinished>, IEventListener<OnRequestUserSongsStatistics>, IEventListener<OnGetUserSongsStatisticsFinished>, IEventListener<OnSendSearchingForExistingSongs>, IEventListener<OnRequestGenres>, IEventListener<OnRequestGenreSongs>, IEventListener<OnRequestLocalLessons>
	{
		private readonly StorageController storageController;

		private readonly PlaybackController playbackController;

		private readonly LoginController loginController;

		private readonly SearchController searchController;

		private readonly AnalyticsController analyticsController;

		private readonly NotificationController notificationController;

		private readonly InAppController inAppController;

		public Orchestrator(InAppController inAppController, StorageController storageController, PlaybackController playbackController, LoginController loginController, SearchController searchController, AnalyticsController analyticsController, NotificationController notificationController)
		{
			this.storageController = storageController;
			this.playbackController = playbackController;
			this.loginController = loginController;
			this.searchController = searchController;
			this.analyticsController = analyticsController;
			this.notificationController = notificationController;
			this.inAppController = inAppController;
			// Subscription comes last, so by the time the bus can deliver an event, every
			// controller field is already assigned.
			EventBus.Instance.Subscribe(this);
		}

		void IEventListener<OnRequestOpenTab>.HandleEvent(OnRequestOpenTab message)
		{
			// The song is recorded as last requested before loading starts. The load and its
			// analytics event then follow through OpenTab.
			SetLastRequestedSong(message.Song);
			OpenTab(message.Song);
		}

		void IEventListener<OnRequestLocalStoredSongs>.HandleEvent(OnRequestLocalStoredSongs message)
		{
			storageController.FindLocalPurchasedSongs();
		}

		void IEventListener<OnRequestLocalLessons>.HandleEvent(OnRequestLocalLessons message)
		{
			storageController.FindLocalLessonsClasses();
		}

		void IEventListener<OnRequestChangeFavorite>.HandleEvent(OnRequestChangeFavorite message)
		{
			// The current profile is passed as is. The handler does not check login first.
			storageController.MarkFavorite(loginController.CurrentUserProfile, message.Song);
		}

		void IEventListener<OnSendPlayedFullSong>.HandleEvent(OnSendPlayedFullSong message)
		{
			// Only lessons are marked completed when played through. For ordinary songs, a full
			// play has no effect here.
			if (message.Song.SongInfo.IsLessonFlag)
			{
				storageController.MarkCompleted(loginController.CurrentUserProfile, message.Song);
			}
		}

		public void SetLastRequestedSong(UserSong userSong)
		{
			playbackController.SetLastRequestedSong(userSong);
		}

		void IEventListener<OnSendPlaybackStarted>.HandleEvent(OnSendPlaybackStarted message)
		{
			// Play history is written only while connected. When offline, the play is not queued
			// and is not recorded later by this handler.
			if (DataManager.Instance.IsInternetConnected)
			{
				DataManager.Instance.AddToPlayHistory(MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, message.Song, null);
			}
			// The help overlay opens on its own only on the first entry into playback, as tracked
			// by the preference flag.
			if (PlayerPreferencesManager.IsFirstTimeInPlayback)
			{
				MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<PlaybackPanel>(PanelType.Playback).AutoShowHelp();
			}
		}

		// Loads the song into the playback controller, then logs the load to analytics.
		// OnRequestOpenTab uses it after updating the last requested song.
		public void OpenTab(UserSong userSong)
		{
			playbackController.LoadSong(userSong);
			analyticsController.LoadSongEvent(userSong);
		}

		void IEventListener<OnRequestClassInfoDataForUser>.HandleEvent(OnRequestClassInfoDataForUser message)
		{
			// Lessons are requested only with both a connection and a profile. Otherwise the
			// callback, if present, gets false at once, so callers are never left waiting.
			if (DataManager.Instance.IsInternetConnected && loginController.CurrentUserProfile != null)
			{
				storageController.RequestUserLessons(loginController.CurrentUserProfile, message.finishCallback);
			}
			else if (message.finishCallback != null)
			{
				message.finishCallback(false);
			}
		}

		void IEventListener<OnRequestSongs>.HandleEvent(OnRequestSongs message)
		{
			if (loginController.UserLoggedIn())
			{
				// Only the Popular and RecentlyAdded search types are handled. Any other type does
				// nothing, as does a logged-out user.
				if (message.SongSearchType == OnRequestSongs.SearchType.Popular)
				{
					searchController.SearchForPopularUserSongs(loginController.CurrentUserProfile);
				}
				else if (message.SongSearchType == OnRequestSongs.SearchType.RecentlyAdded)
				{
					searchController.SearchForRecentlyAddedUserSongs(loginController.CurrentUserProfile);
				}
			}
		}

		void IEventListener<OnSendSearchRequest>.HandleEvent(OnSendSearchRequest message)
		{
			if (loginController.UserLoggedIn())
			{
				// The search goes to the server only when logged in. The analytics search event is
				// recorded in either case.
				searchController.SearchForTabOnServer(loginController.CurrentUserProfile, message.SearchValue);
			}
			analyticsController.SearchEvent(message);
		}

		void IEventListener<OnSendSearchingForExistingSongs>.HandleEvent(OnSendSearchingForExistingSongs message)
		{
			if (loginController.UserLoggedIn())
			{
				searchController.SearchForExistingSongsOnServer(loginController.CurrentUserProfile, message.SearchValue);
			}
		}

		void IEventListener<OnRequestLibrary>.HandleEvent(OnRequestLibrary message)
		{
			if (loginController.UserLoggedIn())
			{
				searchController.SearchForLibrary(loginController.CurrentUserProfile);
			}
		}

		void IEventListener<OnRequestLibraryAlbums>.HandleEvent(OnRequestLibraryAlbums message)
		{
			if (loginController.UserLoggedIn())
			{
				searchController.SearchForLibraryAlbums(loginController.CurrentUserProfile);
			}
		}

		void IEventListener<OnRequestPopular>.HandleEvent(OnRequestPopular message)
		{
			if (loginController.UserLoggedIn())
			{
				searchController.SearchForPopularSongInfos(loginController.CurrentUserProfile);
			}
		}

		void IEventListener<OnRequestFulfiledUserSongs>.HandleEvent(OnRequestFulfiledUserSongs message)
		{
			if (loginController.UserLoggedIn())
			{
				searchController.SearchForFulfilmentSongs(loginController.CurrentUserProfile);
			}
		}

		void IEventListener<OnRequestRecentlyAdded>.HandleEvent(OnRequestRecentlyAdded message)
		{
			if (loginController.UserLoggedIn())
			{
				searchController.SearchForRecentlyAdded(loginController.CurrentUserProfile);
			}
		}

		void IEventListener<OnRequestAllSongTypes>.HandleEvent(OnRequestAllSongTypes message)
		{
			if (loginController.UserLoggedIn())
			{
				searchController.SearchForSongTypes(loginController.CurrentUserProfile, message.TagList);
			}
		}

		void IEventListener<OnRequestPlayedHistory>.HandleEvent(OnRequestPlayedHistory message)
		{
			if (loginController.UserLoggedIn())
			{
				searchController.SearchForRecentlyPlayed(loginController.CurrentUserProfile);
			}
		}

		void IEventListener<OnRequestUserRequests>.HandleEvent(OnRequestUserRequests message)
		{
			if (loginController.UserLoggedIn())
			{
				searchController.SearchForUserRequests(loginController.CurrentUserProfile);
			}
		}

		void IEventListener<OnRequestTrendingRequests>.HandleEvent(OnRequestTrendingRequests message)
		{
			if (loginController.UserLoggedIn())
			{
				searchController.SearchForTrendingRequests(loginController.CurrentUserProfile);
			}
		}

		void IEventListener<OnSendMatchingRequests>.HandleEvent(OnSendMatchingRequests message)
		{
			if (loginController.UserLoggedIn())
			{
				searchController.SearchMatchingRequests(loginController.CurrentUserProfile, message.SearchValue, message.MaxNumberOfList);
			}
		}

		void IEventListener<OnSendSongRequestAddToList>.HandleEvent(OnSendSongRequestAddToList message)
		{
			if (loginController.UserLoggedIn())
			{
				// The request carried by the message is flagged as newly created before it is
				// handed on, so the caller's object is changed.
				message.AddToSongRequest.CreatedNew = true;
				searchController.RequestAdditionToSong(message.AddToSongRequest, message.FinishCallback, loginController.CurrentUserProfile);
			}
		}

		void IEventListener<OnSendSongRequest>.HandleEvent(OnSendSongRequest message)
		{
			if (loginController.UserLoggedIn())
			{
				searchController.RequestSong(loginController.CurrentUserProfile, message.SongName, message.MusicDirector, message.SongArtist, message.Album, message.Lyricist, message.Movie, message.Year);
			}
		}

		void IEventListener<OnNotificatedSeenNewRequests>.HandleEvent(OnNotificatedSeenNewRequests message)
		{
			if (loginController.UserLoggedIn())
			{
				// Seen new requests are keyed by the current profile's email.
				DataManager.Instance.OnNotificateSeenNewRequests(loginController.CurrentUserProfile.Email);
			}
		}

		void IEventListener<OnRequestTabFromServer>.HandleEvent(OnRequestTabFromServer message)
		{
			if (loginController.UserLoggedIn())
			{
				// The request is sent first, then the analytics event is logged. The song then
				// becomes the last requested one, matching what OnRequestOpenTab does for local
				// songs.
				searchController.RequestTabFromServer(loginController.CurrentUserProfile, message.Song);
				analyticsController.SongRequestEvent(message);
				SetLastRequestedSong(message.Song);
			}
		}

		void IEventListener<OnRequestAutoLogin>.HandleEvent(OnRequestAutoLogin message)
		{
			// Analytics marks the start of login before the attempt. The notification user ID goes
			// with the credentials, and it may be empty if notification login has not happened
			// yet.
			analyticsController.StartLogin();
			loginController.RequestAutoLogin(message.Email, message.Password, message.WhichNetwork, notificationController.CurrentUserID);
		}

		void IEventListener<OnRequestOfflineLogin>.HandleEvent(OnRequestOfflineLogin message)
		{
			loginController.RequestOfflineLogin();
		}

		void IEventListener<OnRequestResetEmailPassword>.HandleEvent(OnRequestResetEmailPassword message)
		{
			loginController.ResetEmailPassword(message.EmailAddress);
		}

		void IEventListener<OnRequestLogin>.HandleEvent(OnRequestLogin message)
		{
			analyticsController.StartLogin();
			loginController.RequestLogin(message.Email, message.Password, message.WhichNetwork, notificationController.CurrentUserID);
		}

		void IEventListener<OnRequestLogout>.HandleEvent(OnRequestLogout message)
		{
			// Logout and logout analytics run only in the callback of SaveEngagementData. That way
			// the current session's engagement is saved under the user's email before the login
			// state is cleared.
			Action callback = delegate
			{
				loginController.RequestLogout();
				analyticsController.Logout();
			};
			// CurrentUserProfile is dereferenced directly, so this handler expects a logged-in
			// profile.
			DataManager.Instance.SaveEngagementData(loginController.CurrentUserProfile.Email, AnalyticsManager.Instance.GetEngagementSession(), SystemInfo.deviceModel, callback);
		}

		void IEventListener<OnUserLoginSuccess>.HandleEvent(OnUserLoginSuccess message)
		{
			if (loginController.UserLoggedIn())
			{
				// The data sync is requested before login success is reported to analytics.
				loginController.RequestSyncData();
				analyticsController.LoginSuccessful(loginController.CurrentUserProfile);
			}
		}

		void IEventListener<OnSyncFinished>.HandleEvent(OnSyncFinished message)
		{
			// Notification login is attempted only while no notification user id is known.
			if (string.IsNullOrEmpty(notificationController.CurrentUserID))
			{
				notificationController.RequestNotificationLogin();
			}
			// The steps below run only when not in offline mode. In order, they send stored
			// sessions, fetch the user image, initialize in-app purchases if needed, upload the
			// engagement saved at the last quit, and store the user region.
			if (!DataManager.Instance.OfflineMode)
			{
				FireStoredSessionsIfAny(loginController.CurrentUserProfile.Email);
				loginController.RequestUserImage(loginController.CurrentUserProfile);
				if (!inAppController.IsInitialized())
				{
					inAppController.Initialize();
				}
				// A LastSessionTime above 0 means OnExperienceEnd saved engagement data at the
				// last quit. It is uploaded with the saved email and device. Only after the save
				// completes are the three preferences reset, so a failed upload keeps them for the
				// next sync.
				if (PlayerPreferencesManager.LastSessionTime > 0)
				{
					DataManager.Instance.SaveEngagementData(PlayerPreferencesManager.LastEmail, PlayerPreferencesManager.LastSessionTime, PlayerPreferencesManager.LastDevice, delegate
					{
						PlayerPreferencesManager.LastEmail = string.Empty;
						PlayerPreferencesManager.LastDevice = string.Empty;
						PlayerPreferencesManager.LastSessionTime = 0;
					});
				}
				// The region is stored only on success. On failure, the previously stored region
				// stays.
				DataManager.Instance.GetUserRegion(delegate(bool p_sucess, string p_region)
				{
					if (p_sucess)
					{
						PlayerPreferencesManager.SetLastUserRegion(p_region);
					}
				});
			}
		}

		void IEventListener<OnRequestCheckVersionUpdateAvailable>.HandleEvent(OnRequestCheckVersionUpdateAvailable message)
		{
			DataManager.Instance.CheckIfVersionIsUpdated(message.UserEmail, delegate(VersionUpdateAvailableInfo info)
			{
				// OnVersionUpdateAvailable is posted only for a non-null result whose
				// shouldShowMessage is set. Otherwise listeners hear nothing.
				if (info != null && info.shouldShowMessage)
				{
					EventBus.Instance.PostEvent(new OnVersionUpdateAvailable
					{
						VersionUpdateInfo = info
					});
				}
			});
		}

		void IEventListener<OnRequestSyncData>.HandleEvent(OnRequestSyncData message)
		{
			if (loginController.UserLoggedIn())
			{
				loginController.RequestSyncData();
			}
		}

		void IEventListener<OnExperienceEnd>.HandleEvent(OnExperienceEnd message)
		{
			// The engagement value is a double clamped into the int range before it is stored. For
			// example, 3.0E9 becomes int.MaxValue, while anything below int.MinValue becomes 0
			// rather than int.MinValue. Values in range go through Convert.ToInt32, which rounds
			// to the nearest integer with ties to even, so 12.5 gives 12.
			double engagementSession = AnalyticsManager.Instance.GetEngagementSession();
			if (engagementSession < -2.147483648E+09)
			{
				PlayerPreferencesManager.LastSessionTime = 0;
			}
			else if (engagementSession > 2147483647.0)
			{
				PlayerPreferencesManager.LastSessionTime = int.MaxValue;
			}
			else
			{
				PlayerPreferencesManager.LastSessionTime = Convert.ToInt32(engagementSession);
			}
			// With no profile, LastEmail keeps its previous value. The device model is always
			// overwritten.
			if (loginController.CurrentUserProfile != null)
			{
				PlayerPreferencesManager.LastEmail = (loginController.CurrentUserProfile.Email ?? string.Empty);
			}
			PlayerPreferencesManager.LastDevice = (SystemInfo.deviceModel ?? string.Empty);
			// Quit is called only after the preferences are written, so the next run's
			// OnSyncFinished can upload them.
			Application.Quit();
		}

		void IEventListener<OnSendCheckEmailAvailability>.HandleEvent(OnSendCheckEmailAvailability message)
		{
			loginController.CheckEmailForAvailablity(message.EmailToCheck);
		}

		void IEventListener<OnNewUserDataSuplied>.HandleEvent(OnNewUserDataSuplied message)
		{
			// Only email sign-up is handled here. Other social network types do nothing.
			if (message.WhichSocialNetwork == SocialNetworkTypes.Email)
			{
				loginController.CreateNewEmailUser(message.Email, message.FirstName, message.LastName, message.Password, notificationController.CurrentUserID);
				analyticsController.StartLogin();
			}
		}

		void IEventListener<OnRequestChangeEmailPassword>.HandleEvent(OnRequestChangeEmailPassword message)
		{
			if (loginController.UserLoggedIn())
			{
				// The password change requires a logged-in user.
				loginController.ChangePassword(message.CurrentPassword, message.NewPassword);
			}
		}

		void IEventListener<OnRequestLegalTextId>.HandleEvent(OnRequestLegalTextId message)
		{
			loginController.RequestLegalTextAndId();
		}

		void IEventListener<OnSendDisplayResults>.HandleEvent(OnSendDisplayResults message)
		{
			// Only results from World searches are reported to analytics.
			if (message.SearchType == Enum.Search.SearchTypes.World)
			{
				analyticsController.SearchReturnEvent(message);
			}
		}

		void IEventListener<OnSendTabFromServerFinished>.HandleEvent(OnSendTabFromServerFinished message)
		{
			// Completion is logged before the local notification for the finished song is sent.
			analyticsController.SongRequestCompleteEvent(message);
			notificationController.SendLocalNotification(message.UserSong);
		}

		void IEventListener<OnSendPlayEnabled>.HandleEvent(OnSendPlayEnabled message)
		{
		}

		void IEventListener<OnRequestGenres>.HandleEvent(OnRequestGenres message)
		{
			if (loginController.UserLoggedIn())
			{
				searchController.SearchForGenres(loginController.CurrentUserProfile);
			}
		}

		void IEventListener<OnRequestGenreSongs>.HandleEvent(OnRequestGenreSongs message)
		{
			if (loginController.UserLoggedIn())
			{
				searchController.SearchForGenresSongs(loginController.CurrentUserProfile, message.Genre);
			}
		}

		void IEventListener<RegisterForNotification>.HandleEvent(RegisterForNotification message)
		{
			// Submission happens only once a notification user ID exists and this email has not
			// registered yet. The registered flag is set in the submit callback, so a submission
			// that never completes will be retried on the next event.
			if (!string.IsNullOrEmpty(notificationController.CurrentUserID) && !PlayerPreferencesManager.HasUserRegisteredForNotifications(loginController.CurrentUserProfile.Email))
			{
				DataManager.Instance.SubmitNotificationID(loginController.CurrentUserProfile, notificationController.CurrentUserID, delegate
				{
					PlayerPreferencesManager.SetUserRegisteredFroNotifications(loginController.CurrentUserProfile.Email);
				});
			}
		}

		// Declared public, so it implicitly implements the interface, unlike the explicit handlers
		// around it.
		public void HandleEvent(OnSendPlaybackPanelOpenedOrClosed message)
		{
			// Only a panel closing with a song attached counts as a practice session.
			if (!message.Opened && message.Song != null)
			{
				int sessionDuration = PlaybackAnalyticsManager.Instance.getSessionDuration(DateTime.Now);
				Debug.Log("Song open close practice Time " + sessionDuration);
				// Sessions shorter than 60 are discarded. Longer ones are stored with the song and
				// lesson IDs, the event time formatted as yyyy-MM-dd HH:mm:ss, total practice time
				// and play-along time. Stored sessions are sent at once, then the playback
				// counters reset for the next session.
				if (sessionDuration >= 60)
				{
					PlayerPreferencesManager.UpdateSessionData(loginController.CurrentUserProfile.Email, message.Song.SongInfo.ServerGUID, message.Song.SongInfo.LessonServerGUID, message.DateTime.ToString("yyyy-MM-dd HH:mm:ss"), PlaybackAnalyticsManager.Instance.playAnalytics.totalPracticeTime, PlaybackAnalyticsManager.Instance.playAnalytics.playAlongTime);
					FireStoredSessionsIfAny(loginController.CurrentUserProfile.Email);
					PlaybackAnalyticsManager.Instance.ResetCounters();
				}
			}
		}

		// Sends every session stored for this email, but only when the connection check passes.
		// Each send reports back in its own callback, where the session is removed from storage or
		// kept for a later attempt.
		private void FireStoredSessionsIfAny(string p_userEmail)
		{
			if (DataManager.Instance.VerifyInternetConnection())
			{
				List<PlayAnalytics> sessionListForID = PlayerPreferencesManager.GetSessionListForID(p_userEmail);
				foreach (PlayAnalytics session in sessionListForID)
				{
					DataManager.Instance.SendSongSession(session, delegate(bool sucess)
					{
						if (sucess)
						{
							// A full play of a lesson (lessonID above 0) is also saved to the
							// server as completed. For this, a minimal UserSong is built from the
							// session's song and lesson IDs, since the original song object is not
							// available here.
							if (session.lessonID > 0 && session.playedFullSong)
							{
								UserSong userSong = new UserSong
								{
									SongInfo = new SongInfo()
								};
								userSong.SongInfo.IsLessonFlag = true;
								userSong.SongInfo.ServerGUID = session.songID;
								userSong.SongInfo.LessonServerGUID = session.lessonID;
								userSong.isCompleted = true;
								DataManager.Instance.SaveCompletedToServer(loginController.CurrentUserProfile, userSong);
							}
							// Sessions are removed by email, song ID, lesson ID and formatted
							// practice date. These four values identify the entry in the stored
							// list.
							PlayerPreferencesManager.RemoveSessionFromList(loginController.CurrentUserProfile.Email, session.songID, session.lessonID, session.formatedDateOfPratice);
						}
						else if (DataManager.Instance.VerifyInternetConnection())
						{
							Debug.LogError("Success sending session online, let's clear analytics from the list: " + session.songID + "-" + session.lessonID + "-" + session.totalPracticeTime + "-" + session.userEmail + "-" + session.formatedDateOfPratice);
							PlayerPreferencesManager.RemoveSessionFromList(loginController.CurrentUserProfile.Email, session.songID, session.lessonID, session.formatedDateOfPratice);
						}
						else
						{
							Debug.LogError("Failed sending session offline, keeep analytics in list: " + session.songID + "-" + session.lessonID + "-" + session.totalPracticeTime + "-" + session.userEmail + "-" + session.formatedDateOfPratice);
						}
					});
				}
			}
		}

		public void HandleEvent(OnSendPlaybackPanelDuration message)
		{
		}

		void IEventListener<OnRequestUserSongsStatistics>.HandleEvent(OnRequestUserSongsStatistics message)
		{
			// Unlike most search handlers, this one does not check login. The profile is passed
			// even if null.
			searchController.RequestUserSongsStatistics(loginController.CurrentUserProfile);
		}

		void IEventListener<OnGetUserSongsStatisticsFinished>.HandleEvent(OnGetUserSongsStatisticsFinished message)
		{
			if (loginController.UserLoggedIn())
			{
				// The message is marked as updated before it is handed to the login controller's
				// sync.
				message.StatisticsUpdated = true;
				loginController.SyncUserSongsStatistics(message);
			}
		}

		void IEventListener<OnRequestFireStoredSessionsIfAny>.HandleEvent(OnRequestFireStoredSessionsIfAny message)
		{
			// Stored sessions need a profile email, so nothing is sent without a current profile.
			if (!(loginController == null) && loginController.CurrentUserProfile != null)
			{
				FireStoredSessionsIfAny(loginController.CurrentUserProfile.Email);
			}
		}

		void IEventListener<OnRequestRestoreProducts>.HandleEvent(OnRequestRestoreProducts message)
		{
			// Restore runs only after in-app initialization. Otherwise the callback gets false at
			// once. The callback is invoked without a null check, so callers must supply one.
			if (inAppController.IsInitialized())
			{
				inAppController.RestoreProducts(delegate(bool success)
				{
					message.finishCallback(success);
				});
			}
			else
			{
				message.finishCallback(false);
			}
		}

		void IEventListener<OnRequestSubscriptionPurchase>.HandleEvent(OnRequestSubscriptionPurchase message)
		{
			if (!inAppController.IsInitialized())
			{
				// Without initialization, the callback gets a failure, no subscription and
				// IN_APP_NOT_INITIALIZED. A completed purchase passes its result, subscription and
				// response type through unchanged.
				message.finishCallback(false, null, SubscriptionPurchaseResponseType.IN_APP_NOT_INITIALIZED);
			}
			else
			{
				inAppController.PurchaseSubscription(loginController.CurrentUserProfile, message.subscriptionInfo, delegate(bool sucess, UserSubscription userSubscription, SubscriptionPurchaseResponseType responseType)
				{
					message.finishCallback(sucess, userSubscription, responseType);
				});
			}
		}
	}
}

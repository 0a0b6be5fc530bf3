/*
 * Drives login, account creation and the data sync that follows login, turning LoginInterface
 * results into events on the event bus. Every login path passes OnLoginResult as its callback. On
 * success it stores credentials and registers the device for notifications. On failure it posts
 * OnUserLoginFailure and a displayable message. Injected event objects are reused: their fields
 * are set and then posted, so one instance always carries the latest values. A sync starts only
 * when online, with no sync running and with a passing minimum-version check. It ends in
 * FinishedSync, either when its requests return or when DataManager reports that the connection is
 * down.
 */
using System;

using UnityEngine;

using briraTix.Login;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Utilities.Annotations;
using briraTix.Dalnodex.Utilities;

using briraTix.Dalnodex.Enum.UserData;

using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Enum.PurchaseItems;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Localization;

namespace briraTix.Dalnodex.Internal
{
    public class LoginController : BaseController
    {
        /// <summary>
        /// Taken from the singleton once, in the constructor, and used for every later login call.
        /// </summary>
        private readonly LoginInterface loginInterface;
        private FacebookConnector _facebookConnector;
        /// <summary>
        /// True from a connection loss that ended a sync until that sync's requests return, so the
        /// sync is not finished a second time.
        /// </summary>
        private bool syncEndedByConnectionLoss;

        #region Dependency Injection
        /// <summary>
        /// The injected instances are read only inside handlers and delegates. Injection after
        /// construction is therefore enough, as long as it happens before the first login result or
        /// timeout.
        /// </summary>
        [Inject]
        public OnUserLoginFailure OnUserLoginFailure { get; internal set; }
        [Inject]
        public OnSendDisplayableMessage OnSendDisplayableMessage { get; internal set; }
        [Inject]
        public OnSendNewUserNameQuality OnSendNewUserNameQuality { get; internal set; }
        [Inject]
        public OnNewUserRequest OnNewUserRequest { get; internal set; }
        [Inject]
        public OnUserImageDownloaded OnUserImageDownloaded { get; internal set; }
        [Inject]
        public OnSendLegalText OnSendLegalText { get; internal set; }
        #endregion

        public LoginController()
        {
            loginInterface = LoginInterface.Instance;
            // Assigning to this static member replaces any earlier handler, so the most recently
            // constructed controller receives timeouts. The timed-out URL goes out as the message
            // data.
            ExternalDataManager.OnTimeOut = delegate (string p_url)
            {
                OnSendDisplayableMessage.TheMessage = DisplayableMessage.ConnnectionTimeOut;
                OnSendDisplayableMessage.Data = p_url;
                PostEvent(OnSendDisplayableMessage);
            };
        }

        public bool UserLoggedIn()
        {
            return loginInterface.UserLoggedIn;
        }

        public void RequestAutoLogin(String p_email, String p_password, SocialNetwork p_whichNetwork, String p_notificationId)
        {
            // Without internet, auto-login returns silently and posts no failure event or message.
            if (!DataManager.Instance.VerifyInternetConnection())
                return;

            if (p_whichNetwork != SocialNetwork.NONE)
            {
                // For a social login the Facebook connector is initialized with an empty callback,
                // so the login call below does not wait for that callback.
                _facebookConnector = FacebookConnector.instance;
                if (!_facebookConnector.isInitialized)
                {
                    _facebookConnector.StandaloneAInitialize(() => { });
                    Debug.Log("Initialized Facebook connector for standalone.");
                }
            }

            loginInterface.AutoLogin(new LoginData { LoginType = LoginType.AUTO, Email = p_email, SocialNetwork = p_whichNetwork, NotificationId = p_notificationId, Password = p_password }, OnLoginResult);
        }

        public void RequestLogin(String p_email, String p_password, SocialNetwork p_whichNetwork, String p_notificationId)
        {
            // NONE selects email login with the password. Any network selects social login, and no
            // password is passed.
            if (p_whichNetwork != SocialNetwork.NONE)
            {
                loginInterface.SocialNetworkLogin(new LoginData { LoginType = LoginType.SOCIAL_NETWORK, Email = p_email, SocialNetwork = p_whichNetwork, NotificationId = p_notificationId }, OnLoginResult);
            }
            else
            {
                loginInterface.EmailLogin(new LoginData { LoginType = LoginType.EMAIL, Email = p_email, Password = p_password, NotificationId = p_notificationId }, OnLoginResult);
            }
        }

        public void RequestOfflineLogin()
        {
            // Offline login needs an email saved by an earlier login. Without one, a failure event
            // and a NoConnection message are posted.
            if (!string.IsNullOrEmpty(AutoLoginData.LastEmailUsed))
            {
                loginInterface.OfflineLogin(new LoginData { LoginType = LoginType.OFFLINE }, OnLoginResult);
            }
            else
            {
                PostEvent(OnUserLoginFailure);

                OnSendDisplayableMessage.TheMessage = DisplayableMessage.NoConnection;
                PostEvent(OnSendDisplayableMessage);
            }
        }

        private void OnLoginResult(LoginResults results, UserProfile userData, LoginData loginData)
        {
            // Results not matched by any case produce no event.
            switch (results)
            {
                case LoginResults.Success:
                    {
                        // Only email and social logins record the network. Auto and offline logins
                        // keep the earlier value.
                        if (loginData.LoginType == LoginType.EMAIL || loginData.LoginType == LoginType.SOCIAL_NETWORK)
                            PlayerPreferencesManager.LastLoginSocialNetwork = loginData.SocialNetwork;

                        // The success event is posted before the branch, so listeners get it for
                        // every login type, offline included.
                        PostEvent(new OnUserLoginSuccess());

                        // An offline login sets no profile and instead requests locally stored
                        // songs and lessons.
                        if (loginData.LoginType == LoginType.OFFLINE)
                        {
                            PostEvent(new OnRequestLocalStoredSongs());
                            PostEvent(new OnRequestLocalLessons());
                        }
                        else
                        {
                            // Saved credentials are rewritten for every online login type except
                            // AUTO.
                            if (loginData.LoginType != LoginType.AUTO)
                            {
                                AutoLoginData.Set(loginData.Email, loginData.Password, loginData.SocialNetwork);
                            }

                            UserProfileFC.Instance.Set(userData, null);

                            /// We need to register the device for new logins
                            if (!string.IsNullOrEmpty(loginData.NotificationId) && !PlayerPreferencesManager.HasUserRegisteredForNotifications(userData.Email))
                            {
                                // The per-email flag is set only when the callback runs. Until it
                                // does, every new login submits the ID again.
                                DataManager.Instance.SubmitNotificationID(userData, loginData.NotificationId, () =>
                                {
                                    PlayerPreferencesManager.SetUserRegisteredFroNotifications(userData.Email);
                                });
                            }

                            // The version-update check is requested only for online logins whose
                            // profile asks for it.
                            if (userData.ShouldUpdateVersion)
                            {
                                PostEvent(new OnRequestCheckVersionUpdateAvailable { UserEmail = userData.Email });
                            }
                        }
                    }
                    break;

                case LoginResults.Failure:
                    UnityEngine.Debug.LogError("Email  loginResults [Failure] " + loginData.Email);

                    // Send to the failed to login
                    PostEvent(OnUserLoginFailure);

                    // The message depends on the login type and on whether the internet is
                    // reachable at the moment of failure.
                    OnSendDisplayableMessage.TheMessage = loginData.GetFailureMessageForLoginType(DataManager.Instance.VerifyInternetConnection());
                    PostEvent(OnSendDisplayableMessage);

                    break;

                case LoginResults.Cancelled:
                    // A cancelled login posts a failure event but no message.
                    UnityEngine.Debug.LogWarning("Social loginResults [Cancelled]");
                    PostEvent(OnUserLoginFailure);
                    break;

                case LoginResults.NewUser:
                    // The reused event is reset to no network and no profile each time, clearing
                    // values left by earlier posts.
                    OnNewUserRequest.WhichSocialNetwork = SocialNetwork.NONE;
                    OnNewUserRequest.UserProfile = null;

                    PostEvent(OnNewUserRequest);

                    // Send the notification id event on NewUser, the actual account will be created when the user creates its own email and password
                    if (!string.IsNullOrEmpty(loginData.NotificationId) && !PlayerPreferencesManager.HasUserRegisteredForNotifications(userData.Email))
                    {
                        DataManager.Instance.SubmitNotificationID(userData, loginData.NotificationId, () =>
                                                                  {
                                                                      PlayerPreferencesManager.SetUserRegisteredFroNotifications(userData.Email);
                                                                  });
                    }
                    break;

                case LoginResults.UserDoesNotExist:
                    PostEvent(OnUserLoginFailure);

                    OnSendDisplayableMessage.TheMessage = DisplayableMessage.SocialNetworkLoginFailure;
                    PostEvent(OnSendDisplayableMessage);

                    break;

                // Not authenticated posts only a message and no failure event.
                case LoginResults.NotAuthenticated:
                    OnSendDisplayableMessage.TheMessage = DisplayableMessage.EmailNotAuthorized;
                    PostEvent(OnSendDisplayableMessage);
                    break;
            }
        }

        public void ResetEmailPassword(String p_email)
        {
            LoginInterface.Instance.ResetEmailPassword(p_email);
        }

        public void ResendAuthEmail(String p_email)
        {
            LoginInterface.Instance.ResendAuthEmail(p_email);
        }

        public void CheckEmailForAvailablity(String p_emailToCheckForAvailabilityString)
        {
            // Both callbacks post the same event for the checked email. A profile found gives a
            // non-null UserProfile; the other path always gives null, so listeners tell
            // availability from that null. The bool argument is ignored.
            Action<UserProfile> loginCallback = delegate (UserProfile p_userProfile)
            {
                OnSendNewUserNameQuality.EmailToCheck = p_emailToCheckForAvailabilityString;
                OnSendNewUserNameQuality.UserProfile = p_userProfile;

                PostEvent(OnSendNewUserNameQuality);
            };

            Action<bool> newLoginCallback = delegate (bool TofF)
            {
                OnSendNewUserNameQuality.EmailToCheck = p_emailToCheckForAvailabilityString;
                OnSendNewUserNameQuality.UserProfile = null;

                PostEvent(OnSendNewUserNameQuality);
            };

            UserProfileFC.Instance.Get(p_emailToCheckForAvailabilityString, loginCallback, newLoginCallback);
        }

        public void CreateNewEmailUser(String p_newEmail, String p_firstName, String p_lastName, String p_password, String p_notificationId)
        {
            LoginInterface.Instance.CreateNewUser(p_newEmail, p_firstName, p_lastName, p_password, p_notificationId, OnLoginResult);
        }

        // ReSharper disable once InconsistentNaming
        public void ChangePassword(String p_curPSWD, String p_newPSWD)
        {
            // Works on the profile held by GuiManager and posts whichever message DataManager
            // returns, success or failure.
            DataManager.Instance.ChangePassword(CurrentUserProfile, p_curPSWD, p_newPSWD, delegate (DisplayableMessage success)
            {
                OnSendDisplayableMessage.TheMessage = success;
                PostEvent(OnSendDisplayableMessage);
            });
        }

        public void RequestUserImage(UserProfile p_userProfile)
        {
            // With no photo URL nothing is requested. A failed download posts nothing.
            if (!String.IsNullOrEmpty(p_userProfile.PhotoUrl))
            {
                DataManager.Instance.GetImageFromWeb(p_userProfile.PhotoUrl, delegate (bool p_success, string p_userPhotoUrl, Texture2D p_texture2d)
                {
                    if (p_success)
                    {
                        OnUserImageDownloaded.UserImage = p_texture2d;
                        PostEvent(OnUserImageDownloaded);
                    }
                });
            }
        }

        public UserProfile CurrentUserProfile
        {
            get
            {
                return MonoBehaviourSingleton<GuiManager>.Instance.UserProfile;
            }
        }

        public void RequestLogout()
        {
            loginInterface.LogOut();
        }

        public void RequestLegalTextAndId()
        {
            // Only the legal text is forwarded. The id returned alongside it is not used.
            loginInterface.LatestLegalText((legalText, id) =>
            {
                OnSendLegalText.LegalText = legalText;

                PostEvent(OnSendLegalText);
            });
        }

        public void RequestSyncData()
        {
            // In offline mode, or while a sync is already running, it goes straight to
            // FinishedSync(false). That still posts the sync-finished and open-main-panel events.
            if (!DataManager.Instance.OfflineMode && !DataManager.Instance.syncInProgress)
            {
                DataManager.Instance.IsAboveMinimumRunningVersion(Utilities.Utilities.GetVersionNumber(), delegate (bool confirm)
                {
                    if(confirm)
                    {
                        Sync();
                    }
                    else
                    {
                        // Below the minimum version only the update panel is shown. No sync runs
                        // and no finish events are posted.
                        ForceUpdatePanel.Show();
                    }
                });
            }
            else
            {
                FinishedSync(false);
            }
        }

        /// <summary>
        /// Checks the internet every 5 seconds, raises the sync blocker, marks the sync in progress
        /// and listens for connection loss. The free-subscription end date and max-stored-songs
        /// requests run alongside; their values are saved only on success and do not affect
        /// completion. Only SyncData, followed by the class-info request, leads to
        /// FinishedSyncRequests. The class-info success flag is ignored, so that path always
        /// finishes with true.
        /// </summary>
        private void Sync()
        {
            MonoBehaviourSingleton<GuiManager>.Instance.ResetInternetLoopAndSetInterval(5f);
            MonoBehaviourSingleton<Blocker>.Instance.SetSyncBlocker(true);

            DataManager.Instance.syncInProgress = true;
            DataManager.Instance.OnFindInternetDown += HandleInternetDown;

            DataManager.Instance.GetFreeSubscriptionEndData(delegate (bool sucess, DateTime dateTime)
            {
                if (sucess)
                {
                    PlayerPreferencesManager.SaveSubscriptionFreeEndDate(dateTime);
                }
            });

            DataManager.Instance.GetMaxStoredSongs(delegate (bool sucess, int maxSongs)
           {
               if (sucess)
               {
                   PlayerPreferencesManager.SaveMaxStoredSongs(maxSongs);
               }
           });

            loginInterface.SyncData(delegate (bool sucess)
            {
                if (sucess)
                {
                    PostEvent(new OnRequestClassInfoDataForUser()
                    {
                        finishCallback = (successDownloadingClasses) =>
                        {
                            FinishedSyncRequests(true);
                        }
                    });
                }
                else
                {
                    FinishedSyncRequests(false);
                }
            });
        }

        private void HandleInternetDown()
        {
            // FinishedSync also unsubscribes this handler, so one sync reacts to at most one
            // connection loss.
            FinishedSync(false);
            // The sync's requests still run: it stays in progress until they return.
            DataManager.Instance.syncInProgress = syncEndedByConnectionLoss = true;
        }

        /// <summary>
        /// The end of the sync's requests finishes the sync, unless a connection loss has finished it
        /// already; then it only ends the in-progress flag.
        /// </summary>
        private void FinishedSyncRequests(bool success)
        {
            if (syncEndedByConnectionLoss)
            {
                syncEndedByConnectionLoss = DataManager.Instance.syncInProgress = false;
                return;
            }
            FinishedSync(success);
        }

        /// <summary>
        /// Undoes what Sync set up: it clears the flag, lowers the blocker, unsubscribes from
        /// connection loss, restores the 20-second check interval and posts the finish and
        /// main-panel events. It runs for failed syncs as well as successful ones.
        /// </summary>
        private void FinishedSync(bool success)
        {
            DataManager.Instance.syncInProgress = false;
            PostEvent(new OnSyncFinished());
            MonoBehaviourSingleton<Blocker>.Instance.SetSyncBlocker(false);

            DataManager.Instance.OnFindInternetDown -= HandleInternetDown;

            MonoBehaviourSingleton<GuiManager>.Instance.ResetInternetLoopAndSetInterval(20f);
            PostEvent(new OnUserLoginSuccessOpenMainPanel());
        }

        /// <summary>
        /// Copies the statistics onto the current profile held by GuiManager, then asks the user
        /// panel to rebuild its statistics view from that profile.
        /// </summary>
        public void SyncUserSongsStatistics(OnGetUserSongsStatisticsFinished message)
        {
            MonoBehaviourSingleton<GuiManager>.Instance.UserProfile.UserSongsStatisticsStatus = message.ListWeekStatusData;
            MonoBehaviourSingleton<GuiManager>.Instance.UserProfile.StatisticsUpdated = message.StatisticsUpdated;

            UserPanel tPanel = MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<UserPanel>(PanelType.UserPanel);
            tPanel.InitializeSongsStatistics();
        }
    }
}

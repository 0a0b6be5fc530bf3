/*
 * Sets up one shared application context on first access to Instance: the private constructor
 * calls the Context base class's AddSingleton for each controller type, then AddEvent for each
 * event type. Because the constructor is private and Instance caches what it builds, both
 * registration lists run once for the whole application, and callers reach them only through
 * Instance.
 */
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Internal;
using briraTix.Dalnodex.InApp;


namespace briraTix.Dalnodex.Setup
{
    public sealed class ApplicationContext : Context
    {
        /// <summary>
        /// Null until Instance is first read; after that it holds the one context that Instance
        /// hands out.
        /// </summary>
        private static ApplicationContext instance;

        private ApplicationContext()
        {
            // Controllers are registered before events, so by the time AddEvent runs, every
            // controller type has already been passed to AddSingleton.
            RegisterSingletons();
            RegisterEvents();
        }

        public static ApplicationContext Instance
        {
            get
            {
                // The first read finds the field null, builds the context and stores it in the
                // same expression; every later read returns that stored object, so registration is
                // not repeated.
                return instance ?? (instance = new ApplicationContext());
            }
        }

        private void RegisterSingletons()
        {
            // Each controller type is passed to AddSingleton once, in the order listed here.
            AddSingleton<StorageController>();
            AddSingleton<PlaybackController>();
            AddSingleton<Orchestrator>();
            AddSingleton<LoginController>();
            AddSingleton<SearchController>();
            AddSingleton<AnalyticsController>();
            AddSingleton<NotificationController>();
            AddSingleton<InAppController>();
        }

        private void RegisterEvents()
        {
            // Event types are listed in blocks separated by blank lines: playback, then login and
            // user, legal text and version, tabs, subscriptions, search, song requests, matching
            // requests, and messages.
            AddEvent<OnSendPlayEnabled>();
            AddEvent<OnSendPlaybackPanelOpenedOrClosed>();
            AddEvent<OnSendPlaybackPanelDuration>();
            AddEvent<OnSendLibraryEntries>();
            AddEvent<OnSendTabData>();
            AddEvent<OnSendSongInfo>();
            AddEvent<OnSendPlayedFullSong>();
            AddEvent<OnSendPlaybackStarted>();

            AddEvent<OnRequestClassInfoDataForUser>();
            AddEvent<OnRequestLogin>();
            AddEvent<OnRequestLogout>();
            AddEvent<OnRequestOfflineLogin>();
            AddEvent<OnUserLoginFailure>();
            AddEvent<OnUserLoginSuccess>();
            AddEvent<OnSendNewUserNameQuality>();
            AddEvent<OnNewUserDataSuplied>();
            AddEvent<OnNewUserRequest>();
            AddEvent<OnRequestAutoLogin>();
            AddEvent<OnRequestResetEmailPassword>();
            AddEvent<OnExperienceEnd>();
            AddEvent<OnRequestChangeEmailPassword>();
            AddEvent<OnRequestLocalStoredSongs>();

            AddEvent<OnRequestLegalTextId>();
            AddEvent<OnSendLegalText>();
            AddEvent<OnUserImageDownloaded>();
            AddEvent<OnRequestSyncData>();
            AddEvent<OnVersionUpdateAvailable>();
            AddEvent<OnUserLoginSuccessOpenMainPanel>();
            AddEvent<OnRequestCheckVersionUpdateAvailable>();
            AddEvent<OnUserLoggedWithUpdatedVersion>();

            AddEvent<OnRequestTabFromServer>();
            AddEvent<OnSendTabFromServerFinished>();

            AddEvent<OnRequestSubscriptionPurchase>();
            AddEvent<OnInitializedSubscriptions>();

            AddEvent<OnSendSearchRequest>();
            AddEvent<OnSendDisplayResults>();
            AddEvent<OnRequestLibrary>();
            AddEvent<OnRequestPopular>();
            AddEvent<OnRequestRecentlyAdded>();

            AddEvent<OnSendSongRequestAddToList>();
            AddEvent<OnSendSongRequest>();
            AddEvent<OnRequestAllSongTypes>();
            AddEvent<OnRequestUserRequests>();
            AddEvent<OnRequestTrendingRequests>();
            AddEvent<OnSongRequestSuccess>();

            AddEvent<OnSendMatchingRequests>();
            AddEvent<OnSendMatchingRequestResults>();

            AddEvent<OnSendDisplayableMessage>();
            AddEvent<OnSendFulfilled>();
        }
    }
}

namespace briraTix.Dalnodex.Environment
{
	/// <summary>
	/// Backend addresses; the ones followed by a value in the request end with "/".
	/// </summary>
	public static class DataTransferURL
	{
		public static string AddFavorite => EnvironmentVariables.URLBase + "/addFavorite";
		public static string AddSongRequest => EnvironmentVariables.URLBase + "/addSongRequest";
		public static string AddToHistory => EnvironmentVariables.URLBase + "/addToHistory";
		public static string AllUserFulfilledSongs => EnvironmentVariables.URLBase + "/allUserFulfilledSongs/";
		public static string AnalyseRecording => EnvironmentVariables.URLBase + "/analyseRecording";
		public static string CategorizedSongSearch => EnvironmentVariables.URLBase + "/categorizedSongSearch/";
		public static string ChangePassword => EnvironmentVariables.URLBase + "/changePassword";
		public static string CheckVersion => EnvironmentVariables.URLBase + "/checkVersion";
		public static string GetAlbumsFromSong => EnvironmentVariables.URLBase + "/getAlbumsFromSong/";
		public static string GetAllAlbums => EnvironmentVariables.URLBase + "/getAllAlbums";
		public static string GetAllUserAlbums => EnvironmentVariables.URLBase + "/getAllUserAlbums/";
		public static string GetAvailableSubscriptions => EnvironmentVariables.URLBase + "/getAvailableSubscriptions";
		public static string GetGenres => EnvironmentVariables.URLBase + "/getGenres";
		public static string GetGenresSongList => EnvironmentVariables.URLBase + "/getGenresSongList/";
		public static string GetInstruments => EnvironmentVariables.URLBase + "/getInstruments";
		public static string GetLanguages => EnvironmentVariables.URLBase + "/getLanguages";
		public static string GetMaxStoredSongs => EnvironmentVariables.URLBase + "/getMaxStoredSongs";
		public static string GetPlayHistory => EnvironmentVariables.URLBase + "/getPlayHistory/";
		public static string GetProducerClasses => EnvironmentVariables.URLBase + "/getProducerClasses/";
		public static string GetProducerInformation => EnvironmentVariables.URLBase + "/getProducerInformation/";
		public static string GetSubscriptionFreeLimitDate => EnvironmentVariables.URLBase + "/getSubscriptionFreeLimitDate";
		public static string GetTracksAlbums => EnvironmentVariables.URLBase + "/getTracksAlbums/";
		public static string GetUserClasses => EnvironmentVariables.URLBase + "/getUserClasses/";
		public static string GetUserDetails => EnvironmentVariables.URLBase + "/getUserDetails/";
		public static string GetUserStatsCSV => EnvironmentVariables.URLBase + "/getUserStatsCSV/";
		public static string GetUserWeekStatusData => EnvironmentVariables.URLBase + "/getUserWeekStatusData/";
		public static string IsTestUser => EnvironmentVariables.URLBase + "/isTestUser/";
		public static string LatestLegalTerms => EnvironmentVariables.URLBase + "/latestLegalTerms";
		public static string LoginEmail => EnvironmentVariables.URLBase + "/loginEmail";
		public static string LoginSocial => EnvironmentVariables.URLBase + "/loginSocial";
		public static string MinimumRunningVersion => EnvironmentVariables.URLBase + "/minimumRunningVersion";
		public static string MySongRequests => EnvironmentVariables.URLBase + "/mySongRequests/";
		public static string Popular => EnvironmentVariables.URLBase + "/popular/";
		public static string RecentlyAdded => EnvironmentVariables.URLBase + "/recentlyAdded/";
		public static string RegisterForNotifications => EnvironmentVariables.URLBase + "/registerForNotifications";
		public static string RegisterUser => EnvironmentVariables.URLBase + "/registerUser";
		public static string RemoveFavorite => EnvironmentVariables.URLBase + "/removeFavorite";
		public static string RequestMidiUrl => EnvironmentVariables.URLBase + "/requestMidiUrl/";
		public static string RequestedSongs => EnvironmentVariables.URLBase + "/requestedSongs/";
		public static string ResendAuthorizationEmail => EnvironmentVariables.URLBase + "/resendAuthorizationEmail/";
		public static string SaveEngagementData => EnvironmentVariables.URLBase + "/saveEngagementData";
		public static string SaveRecording => EnvironmentVariables.URLBase + "/saveRecording";
		public static string SeenFulfilledSongsNotification => EnvironmentVariables.URLBase + "/seenFulfilledSongsNotification/";
		public static string SendPasswordReset => EnvironmentVariables.URLBase + "/sendPasswordReset/";
		public static string SetLessonComplete => EnvironmentVariables.URLBase + "/setLessonComplete";
		public static string SetSession => EnvironmentVariables.URLBase + "/setSession";
		public static string Song => EnvironmentVariables.URLBase + "/song";
		public static string SongChords => EnvironmentVariables.URLBase + "/songChords/";
		public static string SubscribeUser => EnvironmentVariables.URLBase + "/subscribeUser";
		public static string SubscriptionFaqSite => EnvironmentVariables.URLbaseSite + "/subscriptionFaq";
		public static string TagSearch => EnvironmentVariables.URLBase + "/tagSearch";
		public static string TrendingSongRequests => EnvironmentVariables.URLBase + "/trendingSongRequests/";
		public static string UserFavorites => EnvironmentVariables.URLBase + "/userFavorites/";
		public static string UserFulfilledRecently => EnvironmentVariables.URLBase + "/userFulfilledRecently/";
		public static string UserLibrary => EnvironmentVariables.URLBase + "/userLibrary/";
		public static string UserLocation => EnvironmentVariables.URLBase + "/userLocation";
	}
}

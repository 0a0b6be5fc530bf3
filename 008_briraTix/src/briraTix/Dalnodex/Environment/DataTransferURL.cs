/*
 * Builds each backend address on every read, because every member is an expression-bodied property
 * that joins a path onto the current EnvironmentVariables value instead of caching it. All but
 * SubscriptionFaqSite start from URLBase, which is the site root plus "/api"; SubscriptionFaqSite
 * starts from URLbaseSite itself. Both roots are public static fields, so assigning a new root at
 * run time changes each address built on it at its next read. Members are kept in ordinal name
 * order, which keeps related paths easy to compare.
 */
namespace briraTix.Dalnodex.Environment
{
	/// <summary>
	/// Backend addresses; the ones followed by a value in the request end with "/".
	/// </summary>
	public static class DataTransferURL
	{
		/// <summary>
		/// Worked example: with URLbaseSite set to S, this reads S + "/api/favorites/add";
		/// RemoveFavorite and UserFavorites share the "/favorites" segment.
		/// </summary>
		public static string AddFavorite => EnvironmentVariables.URLBase + "/favorites/add";
		public static string AddSongRequest => EnvironmentVariables.URLBase + "/requests/add";
		/// <summary>
		/// AddToHistory and GetPlayHistory share the "/history" segment, one with the fixed tail
		/// "add", the other open for an appended value.
		/// </summary>
		public static string AddToHistory => EnvironmentVariables.URLBase + "/history/add";
		public static string AllUserFulfilledSongs => EnvironmentVariables.URLBase + "/fulfilled/all/";
		public static string AnalyseRecording => EnvironmentVariables.URLBase + "/recordings/analyse";
		public static string CategorizedSongSearch => EnvironmentVariables.URLBase + "/search/";
		/// <summary>
		/// One of nine addresses under "/user"; of these, GetUserDetails, IsTestUser,
		/// ResendAuthorizationEmail and SendPasswordReset end with "/".
		/// </summary>
		public static string ChangePassword => EnvironmentVariables.URLBase + "/user/changePassword";
		/// <summary>
		/// CheckVersion lives under "/version", whereas MinimumRunningVersion is a single path step
		/// straight under the API root.
		/// </summary>
		public static string CheckVersion => EnvironmentVariables.URLBase + "/version/check";
		public static string GetAlbumsFromSong => EnvironmentVariables.URLBase + "/albums/song/";
		/// <summary>
		/// GetAllAlbums has no trailing slash; the three other album addresses extend its "/albums"
		/// path by "song", "user" or "tracks" before the appended value.
		/// </summary>
		public static string GetAllAlbums => EnvironmentVariables.URLBase + "/albums";
		public static string GetAllUserAlbums => EnvironmentVariables.URLBase + "/albums/user/";
		public static string GetAvailableSubscriptions => EnvironmentVariables.URLBase + "/subscriptions";
		public static string GetGenres => EnvironmentVariables.URLBase + "/genres";
		public static string GetGenresSongList => EnvironmentVariables.URLBase + "/genres/songs/";
		public static string GetInstruments => EnvironmentVariables.URLBase + "/instruments";
		public static string GetLanguages => EnvironmentVariables.URLBase + "/languages";
		public static string GetMaxStoredSongs => EnvironmentVariables.URLBase + "/settings/maxStoredSongs";
		public static string GetPlayHistory => EnvironmentVariables.URLBase + "/history/";
		/// <summary>
		/// GetProducerClasses and GetProducerInformation both live under "/producers/"; the first
		/// inserts "classes/" before its value.
		/// </summary>
		public static string GetProducerClasses => EnvironmentVariables.URLBase + "/producers/classes/";
		public static string GetProducerInformation => EnvironmentVariables.URLBase + "/producers/";
		public static string GetSubscriptionFreeLimitDate => EnvironmentVariables.URLBase + "/settings/freeLimitDate";
		public static string GetTracksAlbums => EnvironmentVariables.URLBase + "/albums/tracks/";
		public static string GetUserClasses => EnvironmentVariables.URLBase + "/classes/";
		public static string GetUserDetails => EnvironmentVariables.URLBase + "/user/details/";
		public static string GetUserStatsCSV => EnvironmentVariables.URLBase + "/stats/csv/";
		public static string GetUserWeekStatusData => EnvironmentVariables.URLBase + "/stats/week/";
		public static string IsTestUser => EnvironmentVariables.URLBase + "/user/isTestUser/";
		public static string LatestLegalTerms => EnvironmentVariables.URLBase + "/legal/latest";
		public static string LoginEmail => EnvironmentVariables.URLBase + "/login/email";
		public static string LoginSocial => EnvironmentVariables.URLBase + "/login/social";
		public static string MinimumRunningVersion => EnvironmentVariables.URLBase + "/minimumRunningVersion";
		public static string MySongRequests => EnvironmentVariables.URLBase + "/requests/mine/";
		public static string Popular => EnvironmentVariables.URLBase + "/songs/popular/";
		public static string RecentlyAdded => EnvironmentVariables.URLBase + "/songs/recent/";
		public static string RegisterForNotifications => EnvironmentVariables.URLBase + "/user/notifications";
		public static string RegisterUser => EnvironmentVariables.URLBase + "/user/register";
		public static string RemoveFavorite => EnvironmentVariables.URLBase + "/favorites/remove";
		/// <summary>
		/// RequestMidiUrl extends Song's "/song" path by "/download/", so the appended value
		/// follows "download".
		/// </summary>
		public static string RequestMidiUrl => EnvironmentVariables.URLBase + "/song/download/";
		public static string RequestedSongs => EnvironmentVariables.URLBase + "/requests/search/";
		public static string ResendAuthorizationEmail => EnvironmentVariables.URLBase + "/user/resendAuthorization/";
		public static string SaveEngagementData => EnvironmentVariables.URLBase + "/user/engagement";
		public static string SaveRecording => EnvironmentVariables.URLBase + "/recordings/save";
		public static string SeenFulfilledSongsNotification => EnvironmentVariables.URLBase + "/fulfilled/seen/";
		public static string SendPasswordReset => EnvironmentVariables.URLBase + "/user/passwordReset/";
		public static string SetLessonComplete => EnvironmentVariables.URLBase + "/lessons/complete";
		public static string SetSession => EnvironmentVariables.URLBase + "/sessions";
		public static string Song => EnvironmentVariables.URLBase + "/song";
		public static string SongChords => EnvironmentVariables.URLBase + "/chords/";
		public static string SubscribeUser => EnvironmentVariables.URLBase + "/subscriptions/subscribe";
		/// <summary>
		/// The only member built on URLbaseSite, so it omits "/api": with URLbaseSite set to S it
		/// reads S + "/subscriptions/faq".
		/// </summary>
		public static string SubscriptionFaqSite => EnvironmentVariables.URLbaseSite + "/subscriptions/faq";
		/// <summary>
		/// TagSearch sits beside Popular and RecentlyAdded under "/songs", but it has no trailing
		/// slash.
		/// </summary>
		public static string TagSearch => EnvironmentVariables.URLBase + "/songs/tags";
		public static string TrendingSongRequests => EnvironmentVariables.URLBase + "/requests/trending/";
		public static string UserFavorites => EnvironmentVariables.URLBase + "/favorites/";
		public static string UserFulfilledRecently => EnvironmentVariables.URLBase + "/fulfilled/recent/";
		public static string UserLibrary => EnvironmentVariables.URLBase + "/library/";
		public static string UserLocation => EnvironmentVariables.URLBase + "/user/location";
	}
}

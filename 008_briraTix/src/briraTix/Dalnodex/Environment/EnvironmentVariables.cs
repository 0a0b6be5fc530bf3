/*
 * Reads each setting once, during type initialization, falling back to its default when the
 * variable is unset or empty.
 */
namespace briraTix.Dalnodex.Environment
{
	/// <summary>
	/// App settings from environment variables, each with a default.
	/// </summary>
	public static class EnvironmentVariables
	{
		public static string URLbaseSite = Setting("BRIRATIX_SERVER_URL", "http://127.0.0.1:5080");
		/// <summary>
		/// Initialised after URLbaseSite, so the textual order of these fields matters; reassigning
		/// URLbaseSite later leaves URLBase unchanged.
		/// </summary>
		public static string URLBase = URLbaseSite + "/api";
		public static string DbVersion = Setting("BRIRATIX_DB_VERSION", "1.0");
		public static string ConnectivityHost = Setting("BRIRATIX_CONNECTIVITY_HOST", "localhost");
		public static string SongFileKey = Setting("BRIRATIX_SONG_FILE_KEY", "briratix-local-song-file-key");

		private static string Setting(string name, string defaultValue)
		{
			string value = System.Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? defaultValue : value;
		}
	}
}

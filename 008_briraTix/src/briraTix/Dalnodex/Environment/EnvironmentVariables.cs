namespace briraTix.Dalnodex.Environment
{
	/// <summary>
	/// App settings, each read from an environment variable of the same name in capitals with the
	/// prefix DALNODEX_; the defaults point at this machine.
	/// </summary>
	public static class EnvironmentVariables
	{
		public static string URLBase = Setting("DALNODEX_URL_BASE", "http://127.0.0.1:5080/api");
		public static string URLbaseSite = Setting("DALNODEX_URL_SITE", "http://127.0.0.1:5080");
		public static string DbVersion = Setting("DALNODEX_DB_VERSION", "1.0");
		public static string ConnectivityHost = Setting("DALNODEX_CONNECTIVITY_HOST", "localhost");
		public static string SongFileKey = Setting("DALNODEX_SONG_FILE_KEY", "dalnodex-local-song-file-key");

		private static string Setting(string name, string defaultValue)
		{
			string value = System.Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? defaultValue : value;
		}
	}
}

namespace briraTix.Dalnodex.Enum.Search
{
	/// <summary>
	/// The first four follow the order of the server's search categories, which DataManager casts
	/// from their index.
	/// </summary>
	public enum WorldSearchSubCategories
	{
		SongName,
		MovieNames,
		MusicDirectors,
		Artist,
		USERSONGS
	}
}

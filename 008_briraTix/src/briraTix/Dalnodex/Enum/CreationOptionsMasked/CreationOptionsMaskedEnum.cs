/*
 * Declares bit flags, each a separate power of two, so options combine by OR (StarsIcon |
 * LessonSong = 6); the alias applies in every file of the project.
 */
global using CreationOptionsMasked = briraTix.Dalnodex.Enum.CreationOptionsMasked;

namespace briraTix.Dalnodex.Enum.CreationOptionsMasked
{
	[System.Flags]
	public enum CreationOptionsMaskedEnum
	{
		UseFullAlbumURI = 1,
		StarsIcon = 2,
		LessonSong = 4,
		OnlineLessonSong = 8,
		ClassLessonSong = 16,
		SongRequestDisplayAgeDays = 32,
		UserSongShouldntShowPurchasedOrFavorite = 64
	}
}

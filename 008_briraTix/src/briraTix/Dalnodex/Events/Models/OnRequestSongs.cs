/*
 * SongSearchType defaults to Popular, the nested enum's zero member, unless set.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnRequestSongs
	{
		public enum SearchType
		{
			Popular,
			RecentlyAdded
		}

		public SearchType SongSearchType;
	}
}

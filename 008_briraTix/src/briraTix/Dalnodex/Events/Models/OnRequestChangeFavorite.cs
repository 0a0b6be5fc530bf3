/*
 * Wraps one UserSong, its only field, null until assigned.
 */
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnRequestChangeFavorite
	{
		public UserSong Song;
	}
}

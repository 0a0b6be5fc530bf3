/*
 * Wraps one UserSong, the same shape as OnRequestOpenTab.
 */
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnRequestTabFromServer
	{
		public UserSong Song;
	}
}

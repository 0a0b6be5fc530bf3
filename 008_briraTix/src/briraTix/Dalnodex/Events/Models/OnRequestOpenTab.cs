/*
 * Wraps a single UserSong, the same shape as OnRequestTabFromServer.
 */
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnRequestOpenTab
	{
		public UserSong Song;
	}
}

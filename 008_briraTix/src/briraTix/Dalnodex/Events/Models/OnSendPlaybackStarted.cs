/*
 * Wraps one UserSong; OnSendPlayedFullSong has the identical shape.
 */
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnSendPlaybackStarted
	{
		public UserSong Song;
	}
}

/*
 * Wraps one UserSong; identical in shape to OnSendPlaybackStarted.
 */
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnSendPlayedFullSong
	{
		public UserSong Song;
	}
}

/*
 * PlaybackController acts on it only when UserSong matches its last requested song: it loads on
 * Success and otherwise shows Message.
 */
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnSendTabFromServerFinished
	{
		public bool Success;
		public UserSong UserSong;
		public string DecryptedMidiFilePath;
		public DisplayableMessage Message;
	}
}

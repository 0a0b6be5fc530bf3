/*
 * A float Duration with its UserSong and a DateTime stamp.
 */
using System;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnSendPlaybackPanelDuration
	{
		public float Duration;
		public UserSong Song;
		public DateTime DateTime;
	}
}

/*
 * Mirrors OnSendPlaybackPanelDuration but has a bool Opened instead of a float Duration.
 */
using System;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnSendPlaybackPanelOpenedOrClosed
	{
		public bool Opened;
		public UserSong Song;
		public DateTime DateTime;
	}
}

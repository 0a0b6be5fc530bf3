/*
 * A SongRequest plus a FinishCallback taking a bool, null unless set.
 */
using System;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnSendSongRequestAddToList
	{
		public SongRequest AddToSongRequest;
		public Action<bool> FinishCallback;
	}
}

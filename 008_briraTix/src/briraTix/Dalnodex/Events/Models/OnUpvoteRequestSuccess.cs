/*
 * Same shape as OnSongRequestSuccess: a single SongRequest, NewSongRequest.
 */
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnUpvoteRequestSuccess
	{
		public SongRequest NewSongRequest;
	}
}

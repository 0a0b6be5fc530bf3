/*
 * Returns a search string, matching existing UserSongs, similar SongRequests, a
 * MatchingRequestsSearchType and a Sucess flag.
 */
using System.Collections.Generic;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnSendMatchingRequestResults
	{
		public string SearchString;
		public List<UserSong> ExistingSongs;
		public List<SongRequest> SimilarMatchingSongRequests;
		public MatchingRequestsSearchType RequestsType;
		public bool Sucess;
	}
}

/*
 * Carries a list of SongInfo.TagName values, null until a sender assigns it.
 */
using System.Collections.Generic;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnRequestAllSongTypes
	{
		public List<SongInfo.TagName> TagList;
	}
}

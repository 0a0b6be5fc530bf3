/*
 * Search or listing results: data keyed by DisplayObjectType, songs keyed by
 * WorldSearchSubCategories, and classes. StorageController fills only the flag, type, a one-entry
 * dictionary and classInfo.
 */
using System.Collections.Generic;
using briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnSendDisplayResults
	{
		public bool Successfull;
		public SearchTypes SearchType;
		public string SearchString;
		public bool FoundString;
		public string SearchedGenre;
		public Dictionary<DisplayObjectType, List<object>> DictOfDisplayDatas;
		public Dictionary<WorldSearchSubCategories, List<UserSong>> DictListsSearchedSongs;
		public List<ClassInfo> classInfo;
	}
}

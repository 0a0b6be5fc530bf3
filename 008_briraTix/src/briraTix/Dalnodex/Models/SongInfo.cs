/*
 * Song catalogue record shown as a SONG_INFO display item. It holds descriptive data, lesson and
 * premium flags, a download count and the song's tags.
 */
using System.Collections.Generic;

namespace briraTix.Dalnodex.Models
{
	public class SongInfo : IDisplayData
	{
		/// <summary>
		/// Tag names exactly as the server sends them; DataManager parses them case-sensitively.
		/// </summary>
		public enum TagName
		{
			Jingle,
			BGM,
			Beginner
		}

		public string ServerGUID;
		public string TabCreator;
		public string SongName;
		public string Artist;
		public string MovieName;
		public string MusicDirector;
		public string AlbumArtUrl;
		public string AlbumArtThumbnailURI;
		public string Lyricist;
		public string Language;
		public string Version;
		public string Genre;
		public int Year;
		public int LessonServerGUID;
		public bool MidiAvailable;
		/// <summary>
		/// PlaybackPanel turns recording analysis on only when this flag is set.
		/// </summary>
		public bool IsLessonFlag;
		public bool IsPremium;
		public bool IsInAlbum;
		/// <summary>
		/// Starts as an empty list rather than null, so tags can be added or checked without a null
		/// check.
		/// </summary>
		public List<TagName> TagList = new List<TagName>();
		public int DownloadedTimes;
		public bool ShouldDisplayLarge;

		public string UserSongLanguage
		{
			// Read-only view of Language; it holds no value of its own.
			get { return Language; }
		}

		public DisplayObjectType GetDisplayType()
		{
			return DisplayObjectType.SONG_INFO;
		}
	}
}

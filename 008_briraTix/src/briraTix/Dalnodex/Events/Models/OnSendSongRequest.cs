/*
 * Seven song detail strings, Year included as text; none is required or validated here.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnSendSongRequest
	{
		public string SongName;
		public string MusicDirector;
		public string SongArtist;
		public string Album;
		public string Lyricist;
		public string Movie;
		public string Year;
	}
}

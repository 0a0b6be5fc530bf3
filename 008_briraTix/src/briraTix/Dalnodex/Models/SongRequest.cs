/*
 * A song request shown as a SONG_REQUEST item, with request and fulfilment dates, a request count
 * and flags about who asked.
 */
using System;

namespace briraTix.Dalnodex.Models
{
	public class SongRequest : IDisplayData
	{
		public string SongRequestID;
		public string ServerGUID;
		public string Album;
		public string SongArtist;
		public string AlbumArtUrl;
		public string MusicDirector;
		public string SongName;
		public string ProducerEmail;
		public string MovieName;
		public string Lyricist;
		public bool CurrentUserRequested;
		public bool IsFastTrack;
		public bool CreatedNew;
		public DateTime DateRequested;
		public DateTime DateFullfilled;
		public int RequestCount;

		/// <summary>
		/// Whole days from the request to now in server time.
		/// </summary>
		public int DaysSinseRequest
		{
			// Subtracting ServerOffset moves local now to server time before DateRequested is
			// subtracted. The cast truncates, so 1.9 days gives 1, and a request dated in the
			// future gives zero or a negative count.
			get { return (int)(DateTime.Now.Subtract(PlayerPreferencesManager.ServerOffset) - DateRequested).TotalDays; }
		}

		public DisplayObjectType GetDisplayType()
		{
			return DisplayObjectType.SONG_REQUEST;
		}
	}
}

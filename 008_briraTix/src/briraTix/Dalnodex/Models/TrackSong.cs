/*
 * Wraps a user song with its track number and shows it as a TRACK_DISPLAY item.
 */
namespace briraTix.Dalnodex.Models
{
	public class TrackSong : IDisplayData
	{
		public int TrackNumber;
		public UserSong Song;

		public DisplayObjectType GetDisplayType()
		{
			return DisplayObjectType.TRACK_DISPLAY;
		}
	}
}

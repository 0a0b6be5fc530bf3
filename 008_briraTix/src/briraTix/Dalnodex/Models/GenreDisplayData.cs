/*
 * A genre entry whose GetDisplayType always reports DisplayObjectType.GENRE.
 */
namespace briraTix.Dalnodex.Models
{
	public class GenreDisplayData : IDisplayData
	{
		public int ID;
		public string GenreName;
		public string CoverImgUrl;

		public DisplayObjectType GetDisplayType()
		{
			return DisplayObjectType.GENRE;
		}
	}
}

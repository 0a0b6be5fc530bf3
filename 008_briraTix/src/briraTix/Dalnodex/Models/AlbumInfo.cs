namespace briraTix.Dalnodex.Models
{
	public class AlbumInfo : IDisplayData
	{
		/// <summary>
		/// SQUARE is an album button, RECTANGLE the home row tile, INFO the header of an opened album.
		/// </summary>
		public enum AlbumDisplayType
		{
			SQUARE,
			RECTANGLE,
			INFO
		}

		public int Id;
		public string Artist;
		public string AlbumName;
		public string AlbumYear;
		public string DateCreated;
		public string AlbumCoverURL;
		public string AlbumGenre;
		public string Language;
		public string CountryOfOrigin;
		public float AlbumPrice;
		public bool OriginalCopyright;
		public AlbumDisplayType DisplayType;

		public AlbumInfo Clone()
		{
			return (AlbumInfo)MemberwiseClone();
		}

		public DisplayObjectType GetDisplayType()
		{
			switch (DisplayType)
			{
				case AlbumDisplayType.RECTANGLE:
					return DisplayObjectType.ALBUM_HOME;
				case AlbumDisplayType.INFO:
					return DisplayObjectType.ALBUM_INFO;
				default:
					return DisplayObjectType.ALBUM_BUTTON;
			}
		}
	}
}

using System.Collections.Generic;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.DataAccess
{
	/// <summary>
	/// Song details in the SongInfo table, keyed by server GUID, so that UserSongDao can show them
	/// offline. Text that UserSongDao reads without a null check is stored as "" when missing.
	/// </summary>
	public class TabDataDao : BaseDAO
	{
		public TabDataDao() : base()
		{
		}

		public void SaveSong(SongInfo songInfo)
		{
			SaveSongInfos(new List<SongInfo> { songInfo });
		}

		public void SaveSongList(List<UserSong> userSongList)
		{
			SaveSongInfos(userSongList.ConvertAll(userSong => userSong.SongInfo));
		}

		/// <summary>
		/// Inserts or replaces every song in one transaction.
		/// </summary>
		private void SaveSongInfos(List<SongInfo> songInfos)
		{
			using (dbCommand = dbConnection.CreateCommand())
			using (dbTransaction = dbConnection.BeginTransaction())
			{
				dbCommand.Connection = dbConnection;
				foreach (SongInfo songInfo in songInfos)
				{
					Execute("INSERT or REPLACE INTO SongInfo (ServerGUID, TabCreator, SongName, Artist, MovieName, MusicDirector, Year, " +
						"AlbumArtUrl, Lyricist, Language, MidiAvailable, AlbumArtUrlThumb, lessonFlag, Version, IsPremium) VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?);",
						songInfo.ServerGUID, songInfo.TabCreator ?? "", songInfo.SongName ?? "", songInfo.Artist ?? "", songInfo.MovieName ?? "",
						songInfo.MusicDirector ?? "", songInfo.Year, songInfo.AlbumArtUrl, songInfo.Lyricist ?? "", songInfo.Language ?? "",
						songInfo.MidiAvailable, songInfo.AlbumArtThumbnailURI, songInfo.IsLessonFlag, songInfo.Version ?? "", songInfo.IsPremium);
				}
				dbTransaction.Commit();
			}
		}
	}
}

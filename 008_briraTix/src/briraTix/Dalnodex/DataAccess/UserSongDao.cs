/*
 * Stores and reads per-profile song records in a SQLite UserSong table and joins them to SongInfo
 * for song details. It relies on the connection, command, transaction and reader fields and the
 * ReadData and PerformNonQueryTransaction helpers inherited from BaseDAO. Inserts go through
 * InsertSong, which needs dbCommand and dbTransaction already opened by SaveSong or SaveSongList.
 * The single-column updates build their SQL inside a lambda handed to PerformNonQueryTransaction,
 * and each read hands a row-reading lambda to ReadData. String values pass through EscapeSql
 * before they are spliced into the SQL text, since no statement uses parameters.
 */
using System;
using System.Data;
using System.Collections.Generic;
using briraTix.Dalnodex.Models;
using UnityEngine;

namespace briraTix.Dalnodex.DataAccess
{
	
	public class UserSongDao: BaseDAO
	{
		public UserSongDao():base()
		{
		}
		/// <summary>
		/// Opens a command and a transaction, writes one row through InsertSong, then commits; the
		/// using blocks dispose both at the end.
		/// </summary>
		public void SaveSong(UserSong userSong)
		{
			using (dbCommand = dbConnection.CreateCommand())
			using (dbTransaction = dbConnection.BeginTransaction())
			{
				dbCommand.Connection = dbConnection;
				
				InsertSong(userSong);
				//Commit the transaction
				dbTransaction.Commit();
				dbCommand.Dispose();

			}
		
		}
		/// <summary>
		/// Writes every song in one transaction, so the whole list is committed together; an empty
		/// list commits a transaction with no statements.
		/// </summary>
		public void SaveSongList(List<UserSong> userSongList)
		{
			using (dbCommand = dbConnection.CreateCommand())
			using (dbTransaction = dbConnection.BeginTransaction())
			{
				dbCommand.Connection = dbConnection;
				for (int i = 0; i < userSongList.Count; i++)
				{
					InsertSong(userSongList[i]);
				}
				//Commit the transaction
				dbTransaction.Commit();
				dbCommand.Dispose();
				
			}
			
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. it's
		/// becomes it''s; null becomes an empty string, so a null field is stored as '' rather than
		/// NULL.
		/// </summary>
		private static string EscapeSql(object value)
		{
			return value == null ? string.Empty : value.ToString().Replace("'", "''");
		}

		public void SaveFilePath(UserSong userSong)
		{
			// The lambda only sets the command text and leaves running it to
			// PerformNonQueryTransaction; the row is matched on both the profile GUID and the song
			// GUID.
			PerformNonQueryTransaction(() => 
			                           {
				string sqlString = "Update UserSong SET LocalFilePath = '" + EscapeSql(userSong.LocalFilePath) + "' Where UserProfileGuid ='" + EscapeSql(userSong.UserProfileGuid) + "' AND SongInfoServerGuid = '" + EscapeSql(userSong.SongInfo.ServerGUID) + "';";
				dbCommand.CommandText = sqlString;
			}
			, null);
		}

		public String GetFilePath(UserSong userSong)
		{
			string localFilePath = string.Empty;
			// Matches on the song GUID alone, so rows from any profile qualify.
			string sqlQuery = "select LocalFilePath from UserSong where SongInfoServerGuid = '" + EscapeSql(userSong.SongInfo.ServerGUID) + "';";
			ReadData(sqlQuery, 
			         () => 
			         {
				// Each row read overwrites the result, so the last row returned wins; with no row
				// the method returns an empty string.
				while (dbReader.Read())
				{
					localFilePath = dbReader.GetString(0);
				}
			}, null);
		
			return localFilePath; 
		}

		public void SaveCompleted(UserSong userSong)
		{
			PerformNonQueryTransaction(() => 
			                           {
				// Sets the completed flag to 1 unconditionally; nothing in this class clears it
				// through an update.
				string sqlString = "Update UserSong SET LessonCompletedFlag = 1  Where UserProfileGuid ='" + EscapeSql(userSong.UserProfileGuid) + "' AND SongInfoServerGuid = '" + EscapeSql(userSong.SongInfo.ServerGUID) + "';";
				dbCommand.CommandText = sqlString;
			}
			, null);
		}

		public void SaveFavorite(UserSong userSong)
		{
			PerformNonQueryTransaction(() => 
			                           {
				// The boolean is written as 1 or 0, the same encoding InsertSong uses for its
				// flags.
				int favValue = userSong.FavoriteFlag ? 1 : 0;
				string sqlString = "Update UserSong SET FavoriteFlag = " + favValue + "  Where UserProfileGuid ='" + EscapeSql(userSong.UserProfileGuid) + "' AND SongInfoServerGuid = '" + EscapeSql(userSong.SongInfo.ServerGUID) + "';";
				dbCommand.CommandText = sqlString;
			}
			, null);
		}
		
		/// <summary>
		/// Uses the dbCommand and dbTransaction the caller set up, so it must only run inside
		/// SaveSong or SaveSongList. INSERT or REPLACE makes SQLite replace a row that clashes on a
		/// unique key instead of failing.
		/// </summary>
		private void InsertSong(UserSong userSong)
		{
			int favFlag = userSong.FavoriteFlag ?  1: 0;
			int isCompletedInt = userSong.isCompleted ? 1: 0;
			// Stored as text in year-month-day hour:minute:second order with a 24-hour clock,
			// which sorts chronologically as a plain string.
			string transactionDate = userSong.TransactionDate.ToString("yyyy-MM-dd HH:mm:ss"); 
			string sqlString = "INSERT or REPLACE INTO UserSong (UserProfileGuid, SongInfoServerGuid, LocalFilePath, FavoriteFlag, TransactionDate, LessonCompletedFlag) VALUES ('" + EscapeSql(userSong.UserProfileGuid) + "','" + EscapeSql(userSong.SongInfo.ServerGUID) + "','" + EscapeSql(userSong.LocalFilePath) +"'," + favFlag + ",'" + transactionDate + "'," + isCompletedInt + ");";
			dbCommand.CommandText = sqlString;
			int result = dbCommand.ExecuteNonQuery();
			
			// A count of zero means no row was written; the transaction is rolled back and only a
			// log line reports it, with no exception thrown.
			if (result <= 0)
			{
				Debug.Log("Insert Fav Failure");
				dbTransaction.Rollback();
			}
		}


	public bool DoesUserSongExist(UserSong p_userSong)
	{
		bool doesExists = false;
		// LIMIT 1 stops at the first match, since only presence matters.
		string sqlQuery = "select SongInfoServerGuid " + 
								" from UserSong " + 
								" where SongInfoServerGuid = '" + EscapeSql(p_userSong.SongInfo.ServerGUID) + "' and UserProfileGuid = '" + EscapeSql(p_userSong.UserProfileGuid) + "' LIMIT 1; ";
			ReadData( sqlQuery, 
			         () => 
			         {
				// Any row at all sets the flag to true; with no row it stays false.
				while (dbReader.Read())
				{
					doesExists = true;
				}
			}, null);
	
		return doesExists; 
		}

		public SongInfo GetUserSongInfo(String serverGUID)
		{
		SongInfo songInfo = null;
			// Columns are read by ordinal below, so this select order must stay in step with the
			// index numbers in the reader lambda.
			string sqlQuery = "select A.ServerGUID, A.TabCreator, A.SongName, A.Artist, A.MovieName, A.MusicDirector, A.Year," +
				" A.AlbumArtUrl, A.Lyricist, A.Language, A.MidiAvailable, A.AlbumArtUrlThumb, A.lessonFlag," +
				" A.Version, A.IsPremium" +
								" from SongInfo A " + 
								" where A.ServerGUID = '" + EscapeSql(serverGUID) + "';";

		ReadData( sqlQuery, 
					() => 
					{
               		// The result stays null when no SongInfo row has the GUID.
               		while (dbReader.Read())
               		{
                    	songInfo = new SongInfo()
                    	{
							ServerGUID = dbReader.GetString(0),
							TabCreator = dbReader.GetString(1),
							SongName = dbReader.GetString(2),
							Artist = dbReader.GetString(3),
							MovieName = dbReader.GetString(4),
							MusicDirector = dbReader.GetString(5),
							Year = dbReader.GetInt32(6)
                    	};
                    	// Only the album art URL and thumbnail are null-checked; the other columns
                    	// are read directly and expect non-null values.
                    	if(!dbReader.IsDBNull(7))
                    	{
                    		songInfo.AlbumArtUrl = dbReader.GetString(7);
						}
						songInfo.Lyricist = dbReader.GetString(8);
						songInfo.Language = dbReader.GetString(9);
						songInfo.MidiAvailable = dbReader.GetBoolean(10);
                    	if(!dbReader.IsDBNull(11))
                    	{
                    		songInfo.AlbumArtThumbnailURI = dbReader.GetString(11);
                    	}
						songInfo.IsLessonFlag = dbReader.GetBoolean(12);
						songInfo.Version = dbReader.GetString(13);
						songInfo.IsPremium = dbReader.GetBoolean(14);
               		}
           		}, null);
				
		return songInfo;
	}
	
	public UserSong GetUserSong(UserProfile p_UserProfile, SongInfo p_songInfo)
	{
		UserSong userSong = null;
		// Only UserSong columns are fetched; song details come from the SongInfo passed in.
		string sqlQuery = "select A.UserProfileGuid,A.FavoriteFlag, A.TransactionDate, A.LocalFilePath, A.LessonCompletedFlag " + 
								" from UserSong A " + 
								" where A.SongInfoServerGuid = '" + EscapeSql(p_songInfo.ServerGUID) + "' AND A.UserProfileGuid = '" + EscapeSql(p_UserProfile.ProfileGuid) + "' LIMIT 1; ";
		ReadData( sqlQuery, 
					() => 
					{
               		while (dbReader.Read())
               		{
                    	// The new record shares the caller's SongInfo object, so the next line
                    	// also sets MidiAvailable to true on p_songInfo itself.
                    	userSong = new UserSong()
                    	{
							SongInfo = p_songInfo
                    	};
                    	userSong.SongInfo.MidiAvailable = true;
                    	userSong.UserProfileGuid = dbReader.GetString(0);
                    	userSong.FavoriteFlag = dbReader.GetBoolean(1);
                    	// Nullable columns are checked first so the record keeps its default
                    	// values where the stored value is NULL.
                    	if(!dbReader.IsDBNull(2))
                    	{
                    		userSong.TransactionDate = dbReader.GetDateTime(2);
                    	}
                    	if(!dbReader.IsDBNull(3))
                    	{
                    		userSong.LocalFilePath = dbReader.GetString(3);
                    	}
                    	if(!dbReader.IsDBNull(4))
                    	{
                    		userSong.isCompleted = dbReader.GetBoolean(4);
                    	}
               		}
               }, null);
   		return userSong;
	}
	public List<UserSong> GetUserLocalPurchasedSongs(UserProfile p_UserProfile)
	{
		List<UserSong> userSongList = new List<UserSong>();
			// The comma join with the GUID condition in the where clause acts as an inner join, so
			// a UserSong row with no matching SongInfo row is left out; FavoriteFlag >= 0 keeps
			// rows whose flag is zero or more.
			string sqlQuery = "select A.UserProfileGuid, A.SongInfoServerGuid, A.FavoriteFlag, A.TransactionDate, " + 
				" B.TabCreator, B.SongName, B.Artist, B.MovieName, B.MusicDirector, B.Year, B.AlbumArtUrl, " + 
				" B.Lyricist, B.Language, A.LocalFilePath, B.midiAvailable, B.AlbumArtUrlThumb, A.LessonCompletedFlag, " + 
				"B.lessonFlag, B.Version, B.IsPremium " + 
				"from UserSong A, SongInfo B " +
				" where A.SongInfoServerGuid = B.ServerGUID AND A.UserProfileGuid = '" + EscapeSql(p_UserProfile.ProfileGuid) + "' " +
				" and A.FavoriteFlag >= 0 ; ";
		ReadData( sqlQuery, 
					() => 
					{
               		while (dbReader.Read())
               		{
                    	// A fresh UserSong and SongInfo are built for each row, with ordinals 0 to
                    	// 19 following the select list and mixing A and B columns.
                    	UserSong userSong = new UserSong();
						SongInfo songInfo = new SongInfo();
                    	userSong.UserProfileGuid = dbReader.GetString(0);
						songInfo.ServerGUID = dbReader.GetString(1);
						userSong.FavoriteFlag = dbReader.GetBoolean(2);
                    	if(!dbReader.IsDBNull(3))
                    	{
                    		userSong.TransactionDate = dbReader.GetDateTime(3);
                    	}
						songInfo.TabCreator = dbReader.GetString(4);
		        		songInfo.SongName = dbReader.GetString(5);
						songInfo.Artist = dbReader.GetString(6);
						songInfo.MovieName = dbReader.GetString(7);
						songInfo.MusicDirector = dbReader.GetString(8);
						songInfo.Year = dbReader.GetInt32(9);
						if(!dbReader.IsDBNull(10))
						{
							songInfo.AlbumArtUrl = dbReader.GetString(10);
						}
						songInfo.Lyricist = dbReader.GetString(11);
						songInfo.Language = dbReader.GetString(12);
						if(!dbReader.IsDBNull(13))
						{
							userSong.LocalFilePath = dbReader.GetString(13);
						}
						songInfo.MidiAvailable = dbReader.GetBoolean(14);
						if(!dbReader.IsDBNull(15))
						{
							songInfo.AlbumArtThumbnailURI = dbReader.GetString(15);
						}
						if(!dbReader.IsDBNull(16))
						{
							userSong.isCompleted = dbReader.GetBoolean(16);
						}
						songInfo.IsLessonFlag = dbReader.GetBoolean(17);
						songInfo.Version = dbReader.GetString(18);
						songInfo.IsPremium = dbReader.GetBoolean(19);
						userSong.SongInfo = songInfo;
						userSongList.Add(userSong);
               		}
           		}, null);
				
	// Empty when the profile has no matching rows, never null.
	return userSongList;
	}
	}
}

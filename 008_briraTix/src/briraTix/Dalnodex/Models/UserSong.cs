using System;

namespace briraTix.Dalnodex.Models
{
	/// <summary>
	/// A song as owned by one user. Two user songs are equal when they hold the same server song,
	/// and they sort by song name.
	/// </summary>
	public class UserSong : IDisplayData, IComparable<UserSong>
	{
		public SongInfo SongInfo;
		public string UserProfileGuid;
		public string LocalFilePath;
		public bool FavoriteFlag;
		public DateTime TransactionDate;
		public bool isCompleted;
		public bool hasBeenNotifiedIfRequested;
		public bool enabled = true;

		public DisplayObjectType GetDisplayType()
		{
			return DisplayObjectType.USER_SONG;
		}

		public int CompareTo(UserSong other)
		{
			return string.Compare(SongInfo?.SongName, other?.SongInfo?.SongName, StringComparison.OrdinalIgnoreCase);
		}

		public override bool Equals(object obj)
		{
			UserSong other = obj as UserSong;
			return other != null && SongInfo != null && other.SongInfo != null && SongInfo.ServerGUID == other.SongInfo.ServerGUID;
		}

		public override int GetHashCode()
		{
			return SongInfo?.ServerGUID?.GetHashCode() ?? 0;
		}
	}
}

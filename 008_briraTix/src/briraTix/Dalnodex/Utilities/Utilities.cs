using System.Collections.Generic;
using System.Linq;
using briraTix.Dalnodex.Environment;
using briraTix.Dalnodex.Models;
using UnityEngine;

namespace briraTix.Dalnodex.Utilities
{
	public static class Utilities
	{
		public static string GetVersionNumber()
		{
			return CurrentBundleVersion.version;
		}

		public static string GetPlatform()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.IPhonePlayer:
					return "ios";
				case RuntimePlatform.Android:
					return "android";
				default:
					return "standalone";
			}
		}

		public static string GetSimplifiedVersionNumber(string version)
		{
			return ChangeToThreeNumberedVersion(version);
		}

		/// <summary>
		/// Keeps the leading digits of the first three dot-separated parts and fills missing parts
		/// with 0, e.g. "2.1" gives "2.1.0" and "3.3.4b" gives "3.3.4".
		/// </summary>
		public static string ChangeToThreeNumberedVersion(string version)
		{
			IEnumerable<string> parts = (version ?? string.Empty).Split('.')
				.Select(part => new string(part.TakeWhile(char.IsDigit).ToArray()))
				.Select(part => part.Length == 0 ? "0" : part);
			return string.Join(".", parts.Concat(Enumerable.Repeat("0", 3)).Take(3));
		}

		public static string GetStoreLink()
		{
			return EnvironmentVariables.URLbaseSite + "/store";
		}

		/// <summary>
		/// A name given as "Song - Artist" with no artist set is split into the two fields.
		/// </summary>
		public static void SplitSongName(SongInfo song)
		{
			int index = song.SongName == null ? -1 : song.SongName.IndexOf(" - ");
			if (index > 0 && string.IsNullOrEmpty(song.Artist))
			{
				song.Artist = song.SongName.Substring(index + 3).Trim();
				song.SongName = song.SongName.Substring(0, index).Trim();
			}
		}

		public static string SplitTimeInHourAndMinute(int minutes)
		{
			return minutes < 60 ? minutes + "m" : (minutes / 60) + "h " + (minutes % 60) + "m";
		}

		public static string ToCommaSeparateList(List<string> values)
		{
			return string.Join(",", values);
		}

		public static string RemoveSpaces(this string value)
		{
			return value == null ? string.Empty : value.Trim();
		}
	}
}

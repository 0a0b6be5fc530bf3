/*
 * Stores the sign-in e-mail, password and social network in PlayerPrefs and reads them back for
 * auto sign-in. Set writes all three plus a separate last-email key. Clear blanks the three but
 * leaves the last e-mail, and Get reports whether an e-mail is stored.
 */
using briraTix.Login;
using UnityEngine;

namespace briraTix.Dalnodex.Utilities
{
	/// <summary>
	/// Credentials of the last interactive sign-in, kept in PlayerPrefs for auto sign-in; Clear
	/// forgets them but keeps the last e-mail for offline sign-in.
	/// </summary>
	public static class AutoLoginData
	{
		private const string EmailKey = "AutoLoginEmail";
		private const string PasswordKey = "AutoLoginPassword";
		private const string NetworkKey = "AutoLoginNetwork";
		private const string LastEmailKey = "AutoLoginLastEmail";

		public static string LastEmailUsed
		{
			get { return PlayerPrefs.GetString(LastEmailKey); }
		}

		public static void Set(string email, string password, SocialNetwork network)
		{
			PlayerPrefs.SetString(EmailKey, email ?? string.Empty);
			PlayerPrefs.SetString(PasswordKey, password ?? string.Empty);
			PlayerPrefs.SetInt(NetworkKey, (int)network);
			PlayerPrefs.SetString(LastEmailKey, email ?? string.Empty);
			// Save writes the values at once rather than leaving it to Unity.
			PlayerPrefs.Save();
		}

		public static void SetPassword(string password)
		{
			// Updates the password only when an e-mail is stored, so it never writes a password
			// with no account.
			if (!string.IsNullOrEmpty(PlayerPrefs.GetString(EmailKey)))
			{
				PlayerPrefs.SetString(PasswordKey, password ?? string.Empty);
				PlayerPrefs.Save();
			}
		}

		public static void Clear()
		{
			PlayerPrefs.SetString(EmailKey, string.Empty);
			PlayerPrefs.SetString(PasswordKey, string.Empty);
			PlayerPrefs.SetInt(NetworkKey, 0);
			PlayerPrefs.Save();
		}

		public static bool Get(out string email, out string password, out SocialNetwork network)
		{
			email = PlayerPrefs.GetString(EmailKey);
			password = PlayerPrefs.GetString(PasswordKey);
			network = (SocialNetwork)PlayerPrefs.GetInt(NetworkKey);
			// The result depends only on the e-mail; an empty password still counts as stored
			// data.
			return !string.IsNullOrEmpty(email);
		}
	}
}

/*
 * Stores user profiles in the UserProfile table, with the email as lookup key, and rebuilds them
 * from it. Writes go through PerformNonQueryTransaction with positional parameters, so each value
 * list must follow the column order of its statement. Reads go through ReadData with a lambda over
 * dbReader.
 */
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.DataAccess
{
	/// <summary>
	/// User profiles in the UserProfile table, keyed by email. Subscriptions are kept apart by
	/// SubscriptionsDao, and the password is not stored.
	/// </summary>
	public class UserProfileDao : BaseDAO
	{
		/// <summary>
		/// Shared by SaveProfile and OpenProfileByEmail: Email is index 0, ActiveFlag 10 and
		/// EnrolledInPrivateClasses 14, so adding a column means updating the placeholders and both
		/// value lists.
		/// </summary>
		private const string Columns = "Email, ProfileGuid, FirstName, LastName, Location, PhotoUrl, PreferredLanguage, UserName, " +
			"NewestVersion, LastNewestVersion, ActiveFlag, TestUserFlag, ShouldUpdateVersion, FraudFlag, EnrolledInPrivateClasses";

		public UserProfileDao() : base()
		{
		}

		/// <summary>
		/// Inserts the profile, or replaces the stored one with the same email.
		/// </summary>
		public void SaveProfile(UserProfile userProfile)
		{
			PerformNonQueryTransaction(() =>
			{
				// Fifteen placeholders for the fifteen columns; a row with a conflicting key is
				// replaced instead of failing.
				dbCommand.CommandText = "INSERT or REPLACE INTO UserProfile (" + Columns + ") VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?);";
				AddParameters(userProfile.Email, userProfile.ProfileGuid, userProfile.FirstName, userProfile.LastName, userProfile.Location,
					userProfile.PhotoUrl, userProfile.PreferredLanguage, userProfile.UserName, userProfile.NewestVersion, userProfile.LastNewestVersion,
					userProfile.activeFlag, userProfile.TestUserFlag, userProfile.ShouldUpdateVersion, userProfile.FraudFlag, userProfile.EnrolledInPrivateClasses);
			}, null);
		}

		public bool DoesUserExistonLocal(UserProfile userProfile)
		{
			bool doesExist = false;
			ReadData("select Email from UserProfile where Email = ? LIMIT 1;", () =>
			{
				// True when the query returned a row; with LIMIT 1, at most one row is read.
				doesExist = dbReader.Read();
			}, null, userProfile.Email);
			return doesExist;
		}

		/// <summary>
		/// Updates the stored profile with the same email; nothing is written when there is none.
		/// </summary>
		public void UpdateUserProfileLocal(UserProfile userProfile)
		{
			PerformNonQueryTransaction(() =>
			{
				// Email is the last parameter because it binds the WHERE placeholder; every other
				// column is overwritten from the object.
				dbCommand.CommandText = "Update UserProfile SET ProfileGuid = ?, FirstName = ?, LastName = ?, Location = ?, PhotoUrl = ?, " +
					"PreferredLanguage = ?, UserName = ?, NewestVersion = ?, LastNewestVersion = ?, ActiveFlag = ?, TestUserFlag = ?, " +
					"ShouldUpdateVersion = ?, FraudFlag = ?, EnrolledInPrivateClasses = ? Where Email = ?;";
				AddParameters(userProfile.ProfileGuid, userProfile.FirstName, userProfile.LastName, userProfile.Location, userProfile.PhotoUrl,
					userProfile.PreferredLanguage, userProfile.UserName, userProfile.NewestVersion, userProfile.LastNewestVersion, userProfile.activeFlag,
					userProfile.TestUserFlag, userProfile.ShouldUpdateVersion, userProfile.FraudFlag, userProfile.EnrolledInPrivateClasses, userProfile.Email);
			}, null);
		}

		/// <summary>
		/// Returns null when no profile with this email is stored.
		/// </summary>
		public UserProfile OpenProfileByEmail(string email)
		{
			UserProfile userProfile = null;
			ReadData("select " + Columns + " from UserProfile where Email = ? LIMIT 1;", () =>
			{
				// With LIMIT 1 the loop runs at most once; when no row matches, userProfile stays
				// null.
				while (dbReader.Read())
				{
					// Email is read with GetString; the other text columns use "as string", so a
					// NULL becomes null. activeFlag and TestUserFlag are read as ints, the last
					// three flags as bools.
					userProfile = new UserProfile()
					{
						Email = dbReader.GetString(0),
						ProfileGuid = dbReader[1] as string,
						FirstName = dbReader[2] as string,
						LastName = dbReader[3] as string,
						Location = dbReader[4] as string,
						PhotoUrl = dbReader[5] as string,
						PreferredLanguage = dbReader[6] as string,
						UserName = dbReader[7] as string,
						NewestVersion = dbReader[8] as string,
						LastNewestVersion = dbReader[9] as string,
						activeFlag = dbReader.GetInt32(10),
						TestUserFlag = dbReader.GetInt32(11),
						ShouldUpdateVersion = dbReader.GetBoolean(12),
						FraudFlag = dbReader.GetBoolean(13),
						EnrolledInPrivateClasses = dbReader.GetBoolean(14)
					};
				}
			}, null, email);
			return userProfile;
		}

		public int UserProfilesCountOnDevice()
		{
			int count = 0;
			ReadData("select count(*) from UserProfile;", () =>
			{
				while (dbReader.Read())
				{
					// count(*) always returns one row, so count ends as the number of stored
					// profiles, or 0 when the table is empty.
					count = dbReader.GetInt32(0);
				}
			}, null);
			return count;
		}
	}
}

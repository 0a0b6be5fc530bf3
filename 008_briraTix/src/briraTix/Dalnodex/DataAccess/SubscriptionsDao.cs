/*
 * Reads and writes subscriptions in the UserSubscription table. Reading filters by profile GUID
 * and returns rows in insert order. Writing clears the whole table and inserts the given list in
 * one transaction, so rows for every profile are replaced, not only those of the profiles in the
 * list.
 */
using System.Collections.Generic;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.DataAccess
{
	/// <summary>
	/// Subscriptions in the UserSubscription table, as last reported by the server.
	/// </summary>
	public class SubscriptionsDao : BaseDAO
	{
		public SubscriptionsDao() : base()
		{
		}

		public List<UserSubscription> GetUserSubscriptions(UserProfile userProfile)
		{
			List<UserSubscription> subscriptions = new List<UserSubscription>();
			// rowid order follows the order in which UpdateUserSubscriptions inserted the rows.
			string sqlQuery = "select UserProfileGuid, IdSubscription, Store, EffectiveDate, ExpirationDate, Reference, Status " +
				" from UserSubscription where UserProfileGuid = ? order by rowid;";
			// When no rows match, the returned list is empty rather than null.
			ReadData(sqlQuery, () =>
			{
				while (dbReader.Read())
				{
					subscriptions.Add(new UserSubscription()
					{
						userProfileGUID = dbReader[0] as string,
						id_subscription = dbReader.GetInt32(1),
						store = dbReader[2] as string,
						effective_date = dbReader.GetDateTime(3),
						expiration_date = dbReader.GetDateTime(4),
						reference = dbReader[5] as string,
						status = dbReader.GetInt32(6)
					});
				}
			}, null, userProfile.ProfileGuid);
			return subscriptions;
		}

		/// <summary>
		/// Replaces every stored subscription with the list, in one transaction; an empty list
		/// leaves none.
		/// </summary>
		public void UpdateUserSubscriptions(List<UserSubscription> subscriptions)
		{
			using (dbCommand = dbConnection.CreateCommand())
			using (dbTransaction = dbConnection.BeginTransaction())
			{
				dbCommand.Connection = dbConnection;
				// With no WHERE clause, every profile's subscriptions are removed before the
				// inserts.
				Execute("DELETE FROM UserSubscription;");
				foreach (UserSubscription subscription in subscriptions)
				{
					Execute("INSERT INTO UserSubscription (UserProfileGuid, IdSubscription, Store, EffectiveDate, ExpirationDate, Reference, Status) " +
						"VALUES (?,?,?,?,?,?,?);", subscription.userProfileGUID, subscription.id_subscription, subscription.store, subscription.effective_date,
						subscription.expiration_date, subscription.reference, subscription.status);
				}
				// The delete and inserts take effect only at this commit; disposing the
				// transaction without it rolls them back.
				dbTransaction.Commit();
			}
		}
	}
}

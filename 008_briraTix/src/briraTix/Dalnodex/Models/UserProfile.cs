using System;
using System.Collections.Generic;
using System.Linq;

namespace briraTix.Dalnodex.Models
{
	public class UserProfile
	{
		/// <summary>
		/// Subscription status the server gives an active subscription.
		/// </summary>
		private const int ActiveStatus = 1;

		public string Email;
		public string FirstName;
		public string LastName;
		public string Password;
		public string Location;
		public string PhotoUrl;
		public string PreferredLanguage;
		public string UserName;
		public string ProfileGuid;
		public string NewestVersion;
		public string LastNewestVersion;
		public int activeFlag;
		public int TestUserFlag;
		public bool ShouldUpdateVersion;
		public bool FraudFlag;
		public bool EnrolledInPrivateClasses;
		public bool StatisticsUpdated;
		public List<UserSubscription> ListUserSubscription = new List<UserSubscription>();
		public UserProvider UserProvider;
		public List<WeekStatusData> UserSongsStatisticsStatus = new List<WeekStatusData>();

		/// <summary>
		/// The active subscription with the latest expiration whose reference names the type, in
		/// any case; it may have expired since the server last reported it.
		/// </summary>
		public UserSubscription GetLatestActiveSubscription(string type)
		{
			return (ListUserSubscription ?? new List<UserSubscription>())
				.Where(s => s.status == ActiveStatus && s.reference != null && s.reference.IndexOf(type, StringComparison.OrdinalIgnoreCase) >= 0)
				.OrderByDescending(s => s.expiration_date)
				.FirstOrDefault();
		}

		/// <summary>
		/// Premium songs are open during the free period (not for test users) and with an active
		/// premium subscription; offline, the subscription must also not have expired by server
		/// time.
		/// </summary>
		public bool HasAcessToPremiumSongs(bool isInternetUp)
		{
			DateTime serverNow = DateTime.Now.Subtract(PlayerPreferencesManager.ServerOffset);
			if (TestUserFlag == 0 && PlayerPreferencesManager.GetSubscriptionFreeEndDate() >= serverNow)
			{
				return true;
			}
			UserSubscription subscription = GetLatestActiveSubscription("Premium");
			return subscription != null && (isInternetUp || subscription.expiration_date >= serverNow);
		}
	}
}

/*
 * Server record of one subscription; UserProfile selects among these by status, reference and
 * latest expiration_date.
 */
using System;

namespace briraTix.Dalnodex.Models
{
	public class UserSubscription
	{
		public int id_subscription;
		public string store;
		public string userProfileGUID;
		public DateTime effective_date;
		public DateTime expiration_date;
		public string reference;
		public int status;
	}
}

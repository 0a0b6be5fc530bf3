/*
 * Wraps one UserProfile, its only field, null until assigned.
 */
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnSyncUserUpdateFinished
	{
		public UserProfile UserProfile;
	}
}

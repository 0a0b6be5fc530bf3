/*
 * An EmailToCheck string paired with a UserProfile; both start null.
 */
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnSendNewUserNameQuality
	{
		public string EmailToCheck;
		public UserProfile UserProfile;
	}
}

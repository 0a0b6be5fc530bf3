/*
 * Pairs a SocialNetwork with a UserProfile; both fields start unset.
 */
using briraTix.Dalnodex.Models;
using briraTix.Login;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnNewUserRequest
	{
		public SocialNetwork WhichSocialNetwork;
		public UserProfile UserProfile;
	}
}

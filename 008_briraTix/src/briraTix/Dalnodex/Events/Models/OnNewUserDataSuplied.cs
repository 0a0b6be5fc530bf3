/*
 * Name, email and password strings plus a SocialNetworkTypes value, which defaults to Email.
 */
using briraTix.Dalnodex.Enum;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnNewUserDataSuplied
	{
		public string Email;
		public string FirstName;
		public string LastName;
		public string Password;
		public SocialNetworkTypes WhichSocialNetwork;
	}
}

/*
 * Same three fields as OnRequestLogin: email, password and a SocialNetwork.
 */
using briraTix.Login;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnRequestAutoLogin
	{
		public string Email;
		public string Password;
		public SocialNetwork WhichNetwork;
	}
}

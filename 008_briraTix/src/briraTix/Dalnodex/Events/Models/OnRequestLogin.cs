/*
 * Email and password strings with a SocialNetwork value; none is checked here.
 */
using briraTix.Login;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnRequestLogin
	{
		public string Email;
		public string Password;
		public SocialNetwork WhichNetwork;
	}
}

/*
 * Carries a single string field, UserEmail, and nothing else.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnRequestCheckVersionUpdateAvailable
	{
		public string UserEmail;
	}
}

/*
 * Carries one string, EmailAddress, and no other data.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnRequestResetEmailPassword
	{
		public string EmailAddress;
	}
}

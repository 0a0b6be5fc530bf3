/*
 * Carries one string, EmailToCheck; OnSendNewUserNameQuality has the same field.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnSendCheckEmailAvailability
	{
		public string EmailToCheck;
	}
}

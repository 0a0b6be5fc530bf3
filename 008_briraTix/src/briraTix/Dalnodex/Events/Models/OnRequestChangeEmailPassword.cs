/*
 * Holds current and new password strings; nothing here compares or validates them.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnRequestChangeEmailPassword
	{
		public string CurrentPassword;
		public string NewPassword;
	}
}

/*
 * Says whether to show an update message, for which version and with what text.
 */
namespace briraTix.Dalnodex.Models
{
	public class VersionUpdateAvailableInfo
	{
		public bool shouldShowMessage;
		public string version;
		public string updateText;
	}
}

/*
 * Wraps one VersionUpdateAvailableInfo, null until a sender assigns it.
 */
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnVersionUpdateAvailable
	{
		public VersionUpdateAvailableInfo VersionUpdateInfo;
	}
}

/*
 * Pairs a provider GUID with another GUID for a user profile.
 */
namespace briraTix.Dalnodex.Models
{
	public class UserProvider
	{
		public string ProviderGuid;
		public string Guid;
	}
}

/*
 * Carries one string field, FulfilledSongServerGUID, and nothing else.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnSendFulfilled
	{
		public string FulfilledSongServerGUID;
	}
}

/*
 * The same single SearchValue string as OnSendSearchRequest, under another type.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnSendSearchingForExistingSongs
	{
		public string SearchValue;
	}
}

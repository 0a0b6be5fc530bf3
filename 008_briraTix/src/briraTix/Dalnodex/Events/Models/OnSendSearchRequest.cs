/*
 * Carries one SearchValue string; OnSendSearchingForExistingSongs has the same field.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnSendSearchRequest
	{
		public string SearchValue;
	}
}

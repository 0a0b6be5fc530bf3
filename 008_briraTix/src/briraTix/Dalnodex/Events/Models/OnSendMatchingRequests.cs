/*
 * A SearchValue string and an int MaxNumberOfList; neither is bounded here.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnSendMatchingRequests
	{
		public string SearchValue;
		public int MaxNumberOfList;
	}
}

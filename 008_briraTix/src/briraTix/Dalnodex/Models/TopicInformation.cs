/*
 * A topic's ID and name, with its total time in minutes.
 */
namespace briraTix.Dalnodex.Models
{
	public class TopicInformation
	{
		public int TopicID;
		public string TopicName;
		public int TotalTimeInMinutes;
	}
}

/*
 * Session durations for one WeekDays day; TotalTimeForTheDay is stored, not computed.
 */
using System.Collections.Generic;

namespace briraTix.Dalnodex.Models
{
	public class DayInformation
	{
		public WeekDays Day;
		public List<int> ListOfDaySessionsDuration = new List<int>();
		public int TotalTimeForTheDay;
	}
}

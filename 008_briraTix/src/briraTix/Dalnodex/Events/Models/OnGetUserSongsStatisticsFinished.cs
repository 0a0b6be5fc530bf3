/*
 * Carries a WeekDays status list and a StatisticsUpdated flag, null and false by default.
 */
using System.Collections.Generic;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnGetUserSongsStatisticsFinished
	{
		public List<WeekStatusData> ListWeekStatusData;
		public bool StatisticsUpdated;
	}
}

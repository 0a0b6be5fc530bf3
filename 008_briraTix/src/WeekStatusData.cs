/*
 * Plain data for one week: ID and dates, total and previous best times, a badge flag, and per-day
 * and per-topic lists that start empty.
 */
using System;
using System.Collections.Generic;
using briraTix.Dalnodex.Models;

public class WeekStatusData
{
    public int WeekID;
    public DateTime WeekStartDate;
    public DateTime WeekEndDate;
    public int TotalTime;
    public int PreviousBestTime;
    public bool Badge;
    public List<DayInformation> ListOfWeekDaysData = new List<DayInformation>();
    public List<TopicInformation> ListOfTopicsData = new List<TopicInformation>();
}

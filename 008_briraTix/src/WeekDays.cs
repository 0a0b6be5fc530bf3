/// <summary>
/// Days of the week starting on Monday, so Monday is 0 and Sunday 6.
/// </summary>
public enum WeekDays
{
    Monday,
    Tuesday,
    Wednesday,
    Thursday,
    Friday,
    Saturday,
    Sunday
}

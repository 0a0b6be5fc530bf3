/// <summary>
/// ONLINE is the zero value, so a group that never sets its mode counts as online.
/// </summary>
public enum DisplayGroupInternetMode
{
    ONLINE,
    OFFLINE
}

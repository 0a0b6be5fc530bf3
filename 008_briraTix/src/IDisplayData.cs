/// <summary>
/// Data that reports which DisplayObjectType should be used to show it.
/// </summary>
public interface IDisplayData
{
    DisplayObjectType GetDisplayType();
}

/// <summary>
/// Abstract base type that declares no members of its own.
/// </summary>
public abstract class WebConnector
{
}

/// <summary>
/// Sound effect names; WindowOpen is the zero value and Error the last.
/// </summary>
public enum Sounds
{
    WindowOpen,
    WindowClose,
    TurnOn,
    Kaboom,
    VampireOut,
    ResultsReady,
    Like,
    GenericTap,
    Error
}

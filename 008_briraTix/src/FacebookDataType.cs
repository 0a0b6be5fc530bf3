/// <summary>
/// Flag values that combine, so EMAIL and PICTURE together are 3 and NONE is 0.
/// </summary>
[System.Flags]
public enum FacebookDataType
{
    NONE = 0,
    EMAIL = 1,
    PICTURE = 2
}

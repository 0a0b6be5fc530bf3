/// <summary>
/// Regions of a display: body, header and bottom; BODY is the zero value.
/// </summary>
public enum DisplayRegionType
{
    BODY,
    HEADER,
    BOTTOM
}

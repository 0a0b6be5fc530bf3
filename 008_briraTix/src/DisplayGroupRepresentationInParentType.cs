/// <summary>
/// How a display group appears inside its parent; HIDDEN is the zero value.
/// </summary>
public enum DisplayGroupRepresentationInParentType
{
    HIDDEN,
    BUTTON,
    HEADER,
    CUSTOM_OBJECT
}

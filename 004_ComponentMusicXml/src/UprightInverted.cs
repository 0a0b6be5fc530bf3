/*
 * Two orientation values, each paired by Text with its lowercase string.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum UprightInverted
    {
        [Text("upright")]
        Upright,
        [Text("inverted")]
        Inverted,
    }


}

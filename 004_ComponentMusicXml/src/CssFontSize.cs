/*
 * CSS keyword font sizes, from xx-small up to xx-large, matched by their text.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum CssFontSize
    {
        [Text("xx-small")] XXSmall,
        [Text("x-small")] XSmall,
        [Text("small")] Small,
        [Text("medium")] Medium,
        [Text("large")] Large,
        [Text("x-large")] XLarge,
        [Text("xx-large")] XXLarge,
    }
}

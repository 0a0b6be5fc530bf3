/*
 * Maps the placement texts "above" and "below"; the lowercase above is an alias of Above.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum AboveBelow
    {
        [Text("above")] Above,
        [Text("below")] Below,
        [Text("above")] above = Above,
    }
}

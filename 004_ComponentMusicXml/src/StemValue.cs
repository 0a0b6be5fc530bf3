/*
 * Maps stem directions to lowercase members, with @double escaping the keyword.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum StemValue
    {
        [Text("down")] down,
        [Text("up")] up,
        [Text("double")] @double,
        [Text("none")] none,
    }
}

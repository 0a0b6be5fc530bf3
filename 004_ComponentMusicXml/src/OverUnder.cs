/*
 * Maps over and under to an enum; Slur and Tied use it for orientation.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum OverUnder
    {
        [Text("over")] Over,
        [Text("under")] Under,
    }
}

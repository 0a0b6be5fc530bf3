/*
 * Maps up and down to an enum through Text attributes.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum UpDown
    {
        [Text("up")] Up,
        [Text("down")] Down,
    }
}

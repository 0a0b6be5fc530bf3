/*
 * Horizontal alignment values left, center and right by MusicXML text.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum LeftCenterRight
    {
        [Text("left")] Left,
        [Text("center")] Center,
        [Text("right")] Right,
    }
}

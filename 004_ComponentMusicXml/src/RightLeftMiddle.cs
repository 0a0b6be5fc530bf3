/*
 * Maps right, left and middle to an enum through Text attributes.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum RightLeftMiddle
    {
        [Text("right")] Right,
        [Text("left")] Left,
        [Text("middle")] Middle,
    }
}

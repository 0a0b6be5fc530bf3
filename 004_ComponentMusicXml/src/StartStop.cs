/*
 * Maps start and stop to an enum through Text attributes.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum StartStop
    {
        [Text("start")] Start,
        [Text("stop")] Stop,
    }
}

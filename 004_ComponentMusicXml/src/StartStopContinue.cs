/*
 * Maps start, stop and continue to an enum through Text attributes.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum StartStopContinue
    {
        [Text("start")] Start,
        [Text("stop")] Stop,
        [Text("continue")] Continue,
    }
}

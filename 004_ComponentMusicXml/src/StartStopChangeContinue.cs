/*
 * Maps start, stop, change and continue to an enum through Text attributes.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum StartStopChangeContinue
    {
        [Text("start")] Start,
        [Text("stop")] Stop,
        [Text("change")] Change,
        [Text("continue")] Continue,
    }
}

/*
 * Maps start, stop and single to an enum; Tremolo defaults to single.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum StartStopSingle
    {
        [Text("start")] Start,
        [Text("stop")] Stop,
        [Text("single")] Single,
    }
}

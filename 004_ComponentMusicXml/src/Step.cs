/*
 * Lists the seven note letters C through B, each matched to its uppercase XML text.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum Step
    {
        [Text("C")] C,
        [Text("D")] D,
        [Text("E")] E,
        [Text("F")] F,
        [Text("G")] G,
        [Text("A")] A,
        [Text("B")] B,
    }
}

/*
 * Enum for the MusicXML texts "backward" and "forward".
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum BackwardForward
    {
        [Text("backward")] Backward,
        [Text("forward")] Forward,
    }
}

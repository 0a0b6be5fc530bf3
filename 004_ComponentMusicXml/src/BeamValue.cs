/*
 * Beam states; the two hook values match texts that contain a space, "forward hook" and "backward
 * hook".
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum BeamValue
    {
        [Text("begin")] Begin,
        [Text("continue")] Continue,
        [Text("end")] End,
        [Text("forward hook")] ForwardHook,
        [Text("backward hook")] BackwardHook,
    }
}

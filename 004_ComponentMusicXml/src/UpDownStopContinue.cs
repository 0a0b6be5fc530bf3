/*
 * Lists four direction and span values, each tied by Text to its lowercase string.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum UpDownStopContinue
    {
        [Text("up")]
        Up,
        [Text("down")]
        Down,
        [Text("stop")]
        Stop,
        [Text("continue")]
        Continue,
    }


}

/*
 * Maps the five time signature separator styles, none through adjacent, to an enum.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum TimeSeparator
    {
        [Text("none")] None,
        [Text("horizontal")] Horizontal,
        [Text("diagonal")] Diagonal,
        [Text("vertical")] Vertical,
        [Text("adjacent")] Adjacent,
    }
}

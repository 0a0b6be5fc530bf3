/*
 * Barline styles matched by their MusicXML text; BarStyleExtensions.GetLeftRight turns each one
 * into left and right weight numbers.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum BarStyle
    {
        [Text("regular")] Regular,
        [Text("dotted")] Dotted,
        [Text("dashed")] Dashed,
        [Text("heavy")] Heavy,
        [Text("light-light")] LightLight,
        [Text("light-heavy")] LightHeavy,
        [Text("heavy-light")] HeavyLight,
        [Text("heavy-heavy")] HeavyHeavy,
        [Text("tick")] Tick,
        [Text("short")] Short,
        [Text("none")] None,
    }
}

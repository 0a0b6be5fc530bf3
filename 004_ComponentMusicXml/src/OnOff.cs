/*
 * Maps the words on and off to an enum through Text attributes.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum OnOff
    {
        [Text("on")] On,
        [Text("off")] Off,
    }
}

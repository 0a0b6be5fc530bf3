/*
 * Maps the five staff kinds, ossia through regular, to an enum by Text.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum StaffType
    {
        [Text("ossia")] Ossia,
        [Text("editorial")] Editorial,
        [Text("cue")] Cue,
        [Text("alternate")] Alternate,
        [Text("regular")] Regular,
    }
}

/*
 * Lists the key modes, each tied by its Text attribute to the lowercase word used in the XML, with
 * None standing for the word none.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum Mode
    {
        [Text("major")] Major,
        [Text("minor")] Minor,
        [Text("dorian")] Dorian,
        [Text("phrygian")] Phrygian,
        [Text("lydian")] Lydian,
        [Text("mixolydian")] Mixolydian,
        [Text("aeolian")] Aeolian,
        [Text("ionian")] Ionian,
        [Text("locrian")] Locrian,
        [Text("none")] None,
    }
}

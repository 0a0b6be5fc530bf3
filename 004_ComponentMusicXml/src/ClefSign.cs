/*
 * Clef signs by MusicXML text; GClef, FClef, CClef and Tab are aliases with the same values and
 * texts as G, F, C and TAB.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum ClefSign
    {
        [Text("G")] G,
        [Text("F")] F,
        [Text("C")] C,
        [Text("percussion")] Percussion,
        [Text("TAB")] TAB,
        [Text("jianpu")] Jianpu,
        [Text("none")] None,
        [Text("G")] GClef = G,
        [Text("F")] FClef = F,
        [Text("C")] CClef = C,
        [Text("TAB")] Tab = TAB,
    }
}

/*
 * Maps full, cue, grace-cue and large to an enum through Text.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum SymbolSize
    {
        [Text("full")] Full,
        [Text("cue")] Cue,
        [Text("grace-cue")] GraceCue,
        [Text("large")] Large,
    }
}

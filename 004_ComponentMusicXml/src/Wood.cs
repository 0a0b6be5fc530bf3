/*
 * Fourteen wooden percussion names, each member's Text giving the spaced lowercase form, as "log
 * drum" for LogDrum.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum Wood
    {
        [Text("board clapper")]
        BoardClapper,
        [Text("cabasa")]
        Cabasa,
        [Text("castanets")]
        Castanets,
        [Text("claves")]
        Claves,
        [Text("guiro")]
        Guiro,
        [Text("log drum")]
        LogDrum,
        /// <summary>
        /// Maraca and Maracas are separate members with separate texts, singular and plural, so
        /// neither stands in for the other.
        /// </summary>
        [Text("maraca")]
        Maraca,
        [Text("maracas")]
        Maracas,
        [Text("ratchet")]
        Ratchet,
        [Text("sandpaper blocks")]
        SandpaperBlocks,
        [Text("slit drum")]
        SlitDrum,
        [Text("temple block")]
        TempleBlock,
        [Text("vibraslap")]
        Vibraslap,
        [Text("wood block")]
        WoodBlock,
    }


}

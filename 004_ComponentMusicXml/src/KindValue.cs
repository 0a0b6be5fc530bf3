/*
 * Chord kinds matched by their MusicXML texts: triads, sevenths, sixths, ninths, elevenths,
 * thirteenths, suspended and power chords. Member names spell numbers out, e.g. DominantEleventh
 * for "dominant-11th", so XML matching must go by the Text attribute, not the member name.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum KindValue
    {
        [Text("major")] Major,
        [Text("minor")] Minor,
        [Text("augmented")] Augmented,
        [Text("diminished")] Diminished,
        [Text("dominant")] Dominant,
        [Text("major-seventh")] MajorSeventh,
        [Text("minor-seventh")] MinorSeventh,
        [Text("diminished-seventh")] DiminishedSeventh,
        [Text("augmented-seventh")] AugmentedSeventh,
        /// <summary>
        /// A diminished triad with a minor seventh.
        /// </summary>
        [Text("half-diminished")] HalfDiminished,
        /// <summary>
        /// A minor triad with a major seventh, text "major-minor".
        /// </summary>
        [Text("major-minor")] MajorMinor,
        [Text("major-sixth")] MajorSixth,
        [Text("minor-sixth")] MinorSixth,
        [Text("dominant-ninth")] DominantNinth,
        [Text("major-ninth")] MajorNinth,
        [Text("minor-ninth")] MinorNinth,
        [Text("dominant-11th")] DominantEleventh,
        [Text("major-11th")] MajorEleventh,
        [Text("minor-11th")] MinorEleventh,
        [Text("dominant-13th")] DominantThirteenth,
        [Text("major-13th")] MajorThirteenth,
        [Text("minor-13th")] MinorThirteenth,
        [Text("suspended-second")] SuspendedSecond,
        [Text("suspended-fourth")] SuspendedFourth,
        [Text("power")] Power,
    }
}

namespace Component_MusicXml
{
    public static class ClefExtensions
    {
        /// <summary>
        /// Any sign other than F or C, including percussion and TAB, maps to G4.
        /// </summary>
        public static Pitch GetReferencePitch(this Clef clef) => clef.Sign switch
        {
            ClefSign.F => new Pitch(Step.F, 3, 0),
            ClefSign.C => new Pitch(Step.C, 4, 0),
            _ => new Pitch(Step.G, 4, 0),
        };

        /// <summary>
        /// An explicit Line wins over the sign default.
        /// </summary>
        public static int LineOrDefault(this Clef clef) => clef.Line ?? clef.Sign switch
        {
            ClefSign.F => 4,
            ClefSign.C => 3,
            _ => 2,
        };
    }
}

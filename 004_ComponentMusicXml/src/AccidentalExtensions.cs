/*
 * Turns a semitone alteration into an accidental: ±1 to ±3 give sharps or flats (e.g. -2 gives
 * DoubleFlat), and 0 or any other value gives Natural.
 */
namespace Component_MusicXml
{
    public static class AccidentalExtensions
    {
        public static AccidentalValue FromAlter(int alter) => alter switch
        {
            1 => AccidentalValue.Sharp,
            -1 => AccidentalValue.Flat,
            2 => AccidentalValue.DoubleSharp,
            -2 => AccidentalValue.DoubleFlat,
            3 => AccidentalValue.TripleSharp,
            -3 => AccidentalValue.TripleFlat,
            _ => AccidentalValue.Natural,
        };
    }
}

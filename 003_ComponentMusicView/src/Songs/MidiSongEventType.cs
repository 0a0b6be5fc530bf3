/*
 * Names six song event kinds: note on and off, tempo, time and key signatures, and lyrics.
 */
namespace Component_MusicView.Songs
{
    public enum MidiSongEventType
    {
        NoteOn,
        NoteOff,
        Tempo,
        TimeSignature,
        Lyric,
        KeySignature
    }
}

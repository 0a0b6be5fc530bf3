global using NAudio.Midi;

namespace Component_SongPlayer.NAudio
{
    /// <summary>
    /// The MIDI classes come from the NAudio.Midi package; these are the names the app reads that it spells differently.
    /// </summary>
    public static class MidiCompat
    {
        extension(MidiEvent midiEvent)
        {
            public int track => 0;
        }

        extension(MidiController)
        {
            public static MidiController ModulationWheel => MidiController.Modulation;
            public static MidiController PanPosition => MidiController.Pan;
            public static MidiController Panpot => MidiController.Pan;
        }
    }
}

global using NAudio.Midi;
using System.Runtime.CompilerServices;

namespace Component_SongPlayer.NAudio
{
    /// <summary>
    /// The MIDI classes come from the NAudio.Midi package; these are the names the app reads that it spells differently.
    /// </summary>
    public static class MidiCompat
    {
        static readonly ConditionalWeakTable<MidiEvent, StrongBox<int>> tracks = new ConditionalWeakTable<MidiEvent, StrongBox<int>>();

        public static void IndexTracks(MidiFile midiFile)
        {
            for (int i = 0; i < midiFile.Tracks; i++)
                foreach (MidiEvent e in midiFile.Events[i])
                    tracks.AddOrUpdate(e, new StrongBox<int>(i));
        }

        extension(MidiEvent midiEvent)
        {
            public int track => tracks.TryGetValue(midiEvent, out StrongBox<int> box) ? box.Value : 0;
        }

        extension(MidiController)
        {
            public static MidiController ModulationWheel => MidiController.Modulation;
            public static MidiController PanPosition => MidiController.Pan;
            public static MidiController Panpot => MidiController.Pan;
        }
    }
}

/*
 * Orders MidiSongEvents by tick; at equal ticks, tempo and time signature events come first,
 * note-offs next and all other events last.
 */
using System.Collections.Generic;

namespace Component_MusicView.Songs
{
    public class MidiSongEventComparer : IComparer<MidiSongEvent>
    {
        #region Ctor

        public MidiSongEventComparer()
        {
        }

        #endregion

        #region Public methods

        public int Compare(MidiSongEvent x, MidiSongEvent y)
        {
            long xTick = x.Tick;
            long yTick = y.Tick;
            if (xTick == yTick)
            {
                // Ties are broken by pulling keys below the shared tick: at tick 480 a tempo
                // compares as 478 and a note-off as 479, while a note-on stays 480. Same-rank
                // events at one tick compare equal, and List.Sort does not keep their input order.
                if (x.Type == MidiSongEventType.NoteOff)
                    --xTick;

                if (x.Type == MidiSongEventType.TimeSignature || x.Type == MidiSongEventType.Tempo)
                    xTick -= 2;

                if (y.Type == MidiSongEventType.NoteOff)
                    --yTick;

                if (y.Type == MidiSongEventType.TimeSignature || y.Type == MidiSongEventType.Tempo)
                    yTick -= 2;
            }

            return xTick.CompareTo(yTick);
        }

        #endregion
    }
}

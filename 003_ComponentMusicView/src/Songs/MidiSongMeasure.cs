/*
 * Holds one measure of a MidiSong: its inclusive tick span, its signatures, change flags for
 * rendering, lyric events, and note events grouped by MIDI channel. MidiSong.BuildMeasures sets
 * every field and calls AddNote for each NoteOn inside the span.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Component_MusicView.Songs
{
    public class MidiSongMeasure
    {
        #region Public fields

        public long EndTick;
        public bool IsKeySignatureChange = false;
        public bool IsTimeSignatureChange = false;
        public KeySignature KeySignature;
        public int MeasureNumber;
        public long StartTick;
        public TimeSignature TimeSignature;
        #endregion

        #region Private fields

        public readonly List<MidiSongEvent> Lyrics = new List<MidiSongEvent>();
        private readonly Dictionary<int, MidiSongMeasureChannel> channels = new Dictionary<int, MidiSongMeasureChannel>();
        private int subdivisions;
        #endregion

        #region Properties

        /// <summary>
        /// Only notes count, so a measure holding nothing but lyrics is still empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                foreach (KeyValuePair<int, MidiSongMeasureChannel> pair in channels)
                {
                    MidiSongMeasureChannel channel = pair.Value;
                    if (channel.Notes.Count > 0)
                        return false;
                }

                return true;
            }
        }

        public MidiSong Song { get; set; }
        #endregion

        #region Public methods

        /// <summary>
        /// Creates the channel bucket on first use; notes keep their insertion order.
        /// </summary>
        public void AddNote(MidiSongEvent note)
        {
            MidiSongMeasureChannel values;
            if (!channels.TryGetValue(note.Channel, out values))
            {
                values = new MidiSongMeasureChannel();
                channels.Add(note.Channel, values);
            }

            values.Notes.Add(note);
        }

        public bool Contains(long index)
        {
            // Inclusive on both ends, matching EndTick = StartTick + size - 1.
            return StartTick <= index && index <= EndTick;
        }

        public int GetMaxSubdivisions()
        {
            // Rounded up, so a Beats value of 2.5 gives 20.
            return Mathf.CeilToInt(TimeSignature.Beats*8f);
        }

        public IEnumerable<MidiSongEvent> GetNotes(int channel)
        {
            MidiSongMeasureChannel values;
            // Channels without notes get the static EmptyChannel list, which every measure shares,
            // so callers must not add to the result.
            return channels.TryGetValue(channel, out values) ? values.Notes : EmptyChannel;
        }

        public override string ToString()
        {
            // Size counts the ticks in the inclusive span, and the Notes figure is the number of
            // channels, not notes.
            return string.Format("MeasureNumber: {0}, StartTick: {1}, EndTick: {2}, TimeSignature: {3}, Size: {4}, Notes: {5}",
                MeasureNumber,
                StartTick,
                EndTick,
                TimeSignature,
                EndTick - StartTick + 1,
                channels.Count);
        }
        #endregion

        #region Helper classes

        private class MidiSongMeasureChannel
        {
            #region Public fields

            public readonly List<MidiSongEvent> Notes = new List<MidiSongEvent>();
            #endregion
        }
        #endregion

        private static readonly List<MidiSongEvent> EmptyChannel = new List<MidiSongEvent>(); 
    }
}

/*
 * Wraps one NAudio MIDI event in a single flat type. Create picks a factory by the event's runtime
 * type and returns null for anything other than note on, note off, time signature, key signature,
 * tempo and lyric text. The factories store their data in three generic slots, and each property
 * reads the slot its event type filled. value1 holds the note, numerator or sharps/flats count;
 * value2 the note length, denominator or major/minor value; valueF the scaled velocity or the
 * tempo. Reading a property that does not match Type returns whatever that slot holds.
 */
using Component_SongPlayer.NAudio;

namespace Component_MusicView.Songs
{
    public class MidiSongEvent
    {
        #region Public fields

        /// <summary>
        /// Holds the trimmed lyric text for Lyric events and stays null for every other type.
        /// </summary>
        public string valueString;

        #endregion

        #region Private fields
        private int channel;
        private long tick;
        private int track;
        private MidiSongEventType type;
        private int value1;
        private int value2;
        private float valueF;
        #endregion

        #region Properties

        public int Channel
        {
            set { channel = value; }
            get { return channel; }
        }

        public int Duration
        {
            get { return value2; }
        }

        /// <summary>
        /// Built anew on each read from value1, the signed sharps/flats count, and value2.
        /// </summary>
        public KeySignature KeySignature
        {
            get { return new KeySignature(value1, value2); }
        }

        public int Note
        {
            get { return value1; }
        }

        public float Tempo
        {
            get { return valueF; }
        }

        public string Text
        {
            get { return valueString; }
        }

        public long Tick
        {
            get { return tick; }
        }

        /// <summary>
        /// Built anew on each read, with the denominator already converted to a note value such as
        /// 4 or 8.
        /// </summary>
        public TimeSignature TimeSignature
        {
            get
            {
                var timeSignature = new TimeSignature();
                timeSignature.Numerator = value1;
                timeSignature.Denominator = value2;
                return timeSignature;
            }
        }

        public int Track
        {
            set { track = value; }
            get { return track; }
        }

        public MidiSongEventType Type
        {
            get { return type; }
        }

        /// <summary>
        /// Shares valueF with Tempo, so it is meaningful only for NoteOn events.
        /// </summary>
        public float Velocity
        {
            get { return valueF; }
        }

        #endregion

        #region Ctor

        public MidiSongEvent()
        {
        }

        #endregion

        #region Public methods

        public static MidiSongEvent Create(MidiEvent midiEvent)
        {
            NoteEvent noteEvent = midiEvent as NoteEvent;
            // Note-on is tested before note-off; a NoteEvent that is neither falls through to the
            // later checks and ends up null.
            if (noteEvent != null && MidiEvent.IsNoteOn(midiEvent))
                return CreateNoteOnEvent(noteEvent);

            if (noteEvent != null && MidiEvent.IsNoteOff(midiEvent))
                return CreateNoteOffEvent(noteEvent);

            TimeSignatureEvent timeSignatureEvent = midiEvent as TimeSignatureEvent;
            if (timeSignatureEvent != null)
                return CreateTimeSignatureEvent(timeSignatureEvent);

            KeySignatureEvent keySignatureEvent = midiEvent as KeySignatureEvent;
            if (keySignatureEvent != null)
                return CreateKeySignatureEvent(keySignatureEvent);

            TempoEvent tempoEvent = midiEvent as TempoEvent;
            if (tempoEvent != null)
                return CreateTempoEvent(tempoEvent);

            TextEvent textEvent = midiEvent as TextEvent;
            // Only lyric meta text is kept; other text events return null.
            if (textEvent != null && textEvent.MetaEventType == MetaEventType.Lyric)
                return CreateLyricEvent(textEvent);

            return null;
        }

        /// <summary>
        /// Adds to value1 on any event type, so on a key or time signature event it changes the
        /// sharps/flats count or numerator rather than a pitch.
        /// </summary>
        public void Transpose(int value)
        {
            value1 += value;
        }

        #endregion

        #region Private methods
        private static MidiSongEvent CreateKeySignatureEvent(KeySignatureEvent keySignatureEvent)
        {
            // The count arrives as an unsigned byte. Values above 128 map to negatives, so 255
            // becomes -1 and 254 becomes -2, while 0 to 128 stay as they are.
            int sharpsFlat = keySignatureEvent.SharpsFlats > 128
                ? -256 + keySignatureEvent.SharpsFlats
                : keySignatureEvent.SharpsFlats;

            return new MidiSongEvent
            {
                type = MidiSongEventType.KeySignature,
                tick = keySignatureEvent.AbsoluteTime,
                value1 = sharpsFlat,
                value2 = keySignatureEvent.MajorMinor,
                track = keySignatureEvent.track
            };
        }

        private static MidiSongEvent CreateLyricEvent(TextEvent textEvent)
        {
            return new MidiSongEvent
            {
                type = MidiSongEventType.Lyric,
                tick = textEvent.AbsoluteTime,
                valueString = textEvent.Text.Trim(),
                track = textEvent.track
            };
        }

        private static MidiSongEvent CreateNoteOffEvent(NoteEvent noteEvent)
        {
            // Notes below 9 or above 96 return null, and Create passes that null on, so MidiSong
            // drops them.
            if (noteEvent.NoteNumber > 96 || noteEvent.NoteNumber < 9)
                return null;

            return new MidiSongEvent
            {
                type = MidiSongEventType.NoteOff,
                tick = noteEvent.AbsoluteTime,
                channel = noteEvent.Channel,
                value1 = noteEvent.NoteNumber,
                track = noteEvent.track
            };
        }

        /// <summary>
        /// Applies the same 9 to 96 note range as note-off.
        /// </summary>
        private static MidiSongEvent CreateNoteOnEvent(NoteEvent noteEvent)
        {
            if (noteEvent.NoteNumber > 96 || noteEvent.NoteNumber < 9)
                return null;

            NoteOnEvent noteOn = noteEvent as NoteOnEvent;
            return new MidiSongEvent
            {
                type = MidiSongEventType.NoteOn,
                tick = noteEvent.AbsoluteTime,
                valueF = noteEvent.Velocity/127f,
                value1 = noteEvent.NoteNumber,
                value2 = noteOn != null ? noteOn.NoteLength : 0,
                channel = noteEvent.Channel,
                track = noteEvent.track
            };
        }

        private static MidiSongEvent CreateTempoEvent(TempoEvent tempoEvent)
        {
            return new MidiSongEvent
            {
                type = MidiSongEventType.Tempo,
                tick = tempoEvent.AbsoluteTime,
                valueF = (int) tempoEvent.Tempo,
                track = tempoEvent.track
            };
        }

        private static MidiSongEvent CreateTimeSignatureEvent(TimeSignatureEvent timeSignatureEvent)
        {
            MidiSongEvent e = new MidiSongEvent
            {
                type = MidiSongEventType.TimeSignature,
                tick = timeSignatureEvent.AbsoluteTime,
                value1 = timeSignatureEvent.Numerator,
                track = timeSignatureEvent.track
            };
            // The MIDI time signature stores the denominator as a power-of-two exponent. Exponents
            // 1 to 5 map to 2 through 32, and any other value, including 0, keeps the default of
            // 4.
            int val = 4;
            switch (timeSignatureEvent.Denominator)
            {
                case 1:
                    val = 2;
                    break;
                case 2:
                    val = 4;
                    break;
                case 3:
                    val = 8;
                    break;
                case 4:
                    val = 16;
                    break;
                case 5:
                    val = 32;
                    break;
            }

            e.value2 = val;
            return e;
        }
        #endregion
    }
}

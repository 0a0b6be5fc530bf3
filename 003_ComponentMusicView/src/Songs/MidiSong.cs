/*
 * Builds a measure-by-measure view of a loaded Song. The constructor converts each player
 * MidiEvent into a MidiSongEvent, drops those that convert to null, and sorts the rest by tick
 * with MidiSongEventComparer. BuildRanges then turns tempo, time signature and key signature
 * events into contiguous tick ranges covering 0 to LastTick. BuildMeasures walks those ranges to
 * cut the song into fixed-size measures, handing each NoteOn and Lyric event to the measure that
 * contains it. After construction, the public methods look measures and range values up by tick or
 * by 1-based measure number.
 */
using System.Collections.Generic;
using Component_SongPlayer;
using Component_SongPlayer.NAudio;

namespace Component_MusicView.Songs
{
    public class MidiSong
    {
        #region Private fields

        private readonly long lastTick;
        private readonly int ticksPerBeat;
        /// <summary>
        /// Starts at 120 but is overwritten from the song in the constructor.
        /// </summary>
        public readonly int tempoAtStart = 120;

        private readonly List<MidiSongEvent> events = new List<MidiSongEvent>();
        /// <summary>
        /// After BuildRanges, each range list is in tick order, begins at tick 0 and ends at
        /// LastTick.
        /// </summary>
        private readonly List<LongRange<KeySignature>> keySignatureRanges = new List<LongRange<KeySignature>>();
        private readonly List<MidiSongMeasure> measures = new List<MidiSongMeasure>();
        private readonly List<LongRange<float>> tempoRanges = new List<LongRange<float>>();
        private readonly List<LongRange<TimeSignature>> timeSignatureRanges = new List<LongRange<TimeSignature>>();

        #endregion

        #region Ctor

        private MidiSong(Song song)
        {
            events.Clear();

            lastTick = song.TickCount;
            ticksPerBeat = song.TicksPerBeat;
            tempoAtStart = song.TempoAtStart;

            foreach (MidiEvent midiEvent in song.MidiEvents)
            {
                MidiSongEvent msEvent = MidiSongEvent.Create(midiEvent);
                if (msEvent != null)
                    events.Add(msEvent);
            }

            // Sorting must happen before both builders: BuildRanges relies on tick order for its
            // range ends, and BuildMeasures consumes events with a single forward index.
            events.Sort(new MidiSongEventComparer());

            // BuildRanges must run first, because BuildMeasures reads timeSignatureRanges and
            // looks up key signatures by tick.
            BuildRanges();
            BuildMeasures();
        }

        #endregion

        #region Properties

        public List<MidiSongEvent> Events
        {
            get { return events; }
        }

        public long LastTick
        {
            get { return lastTick; }
        }

        public List<MidiSongMeasure> Measures
        {
            get { return measures; }
        }

        public int TicksPerBeat
        {
            get { return ticksPerBeat; }
        }

        #endregion

        #region Public methods

        public static MidiSong FromSong(Song song)
        {
            return new MidiSong(song);
        }

        /// <summary>
        /// These wrappers discard the change tick returned by the private overloads.
        /// </summary>
        public KeySignature GetKeySignatureAt(long tick)
        {
            long keySignatureChangeTick;
            return GetKeySignatureAt(tick, out keySignatureChangeTick);
        }

        /// <summary>
        /// measureNumber is 1-based. Values below 1 and an empty list give 0, and numbers past the
        /// end give the last measure's end, so with three measures 5 behaves like 3.
        /// </summary>
        public long GetMeasureEnd(int measureNumber)
        {
            int itemAt = measureNumber - 1;
            if (itemAt < 0)
                return 0;

            int count = Measures.Count;
            if (count == 0)
                return 0;

            if (itemAt >= count)
                return Measures[count - 1].EndTick;

            MidiSongMeasure measure = Measures[itemAt];
            return measure.EndTick;
        }

        /// <summary>
        /// Linear scan over measures; a tick inside no measure, such as one past the last, yields 1
        /// rather than an error.
        /// </summary>
        public int GetMeasureNumber(long tick)
        {
            int count = Measures.Count;
            for (int i = 0; i < count; i++)
            {
                MidiSongMeasure measure = Measures[i];
                if (measure.Contains(tick))
                    return measure.MeasureNumber;
            }

            return 1;
        }

        /// <summary>
        /// Same clamping as GetMeasureEnd, but returns the start tick.
        /// </summary>
        public long GetMeasureStart(int measureNumber)
        {
            int itemAt = measureNumber - 1;
            if (itemAt < 0)
                return 0;

            int count = Measures.Count;
            if (count == 0)
                return 0;

            if (itemAt >= count)
                return Measures[count - 1].StartTick;

            MidiSongMeasure measure = Measures[itemAt];
            return measure.StartTick;
        }

        public float GetTempoAt(long tick)
        {
            long tempoChangeTick;
            return GetTempoAt(tick, out tempoChangeTick);
        }

        public TimeSignature GetTimeSignatureAt(long tick)
        {
            long timeSignatureChangeTick;
            return GetTimeSignatureAt(tick, out timeSignatureChangeTick);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Assumes timeSignatureRanges has at least one entry, which BuildRanges guarantees by
        /// inserting a default.
        /// </summary>
        private void BuildMeasures()
        {
            Measures.Clear();

            int eventIndex = 0;
            long measureStart = 0;
            int measureNumber = 1;
            int timeSignatureIndex = 0;

            do
            {
                // One pass per time signature range, with the measure size fixed within that
                // range.
                TimeSignature timeSignature = timeSignatureRanges[timeSignatureIndex].Data;

                // With TicksPerBeat 480, a 6/8 signature gives 480*(4/8) = 240 ticks per eighth
                // and 240*6 = 1440 ticks per measure.
                int duration = (int) (TicksPerBeat*(4.0f/timeSignature.Denominator));
                int measureSize = duration*timeSignature.Numerator;

                // Only the start is checked, so the last measure of a range can run past its Max;
                // the next range then resumes from wherever measureStart has reached.
                while (timeSignatureRanges[timeSignatureIndex].Contains(measureStart))
                {
                    KeySignature keySignature = GetKeySignatureAt(measureStart);

                    // The end is inclusive, so consecutive measures share no tick.
                    long measureEnd = measureStart + measureSize - 1;
                    MidiSongMeasure measure = new MidiSongMeasure
                    {
                        Song = this,
                        MeasureNumber = measureNumber++,
                        StartTick = measureStart,
                        EndTick = measureEnd,
                        TimeSignature = timeSignature,
                        KeySignature = keySignature
                    };

                    // eventIndex is shared across measures, so each event is visited once. The
                    // loop stops at the first event outside this measure, which works only because
                    // events are sorted by tick.
                    for (; eventIndex < Events.Count; eventIndex++)
                    {
                        MidiSongEvent note = Events[eventIndex];
                        if (!measure.Contains(note.Tick))
                            break;

                        // Other event types are consumed here without being stored.
                        if (note.Type == MidiSongEventType.NoteOn)
                            measure.AddNote(Events[eventIndex]);
                        else if (note.Type == MidiSongEventType.Lyric)
                            measure.Lyrics.Add(note);
                    }

                    Measures.Add(measure);
                    measureStart += measureSize;
                }

                // The loop ends once the song length is passed or the ranges run out; events after
                // the last built measure belong to no measure.
                ++timeSignatureIndex;
            } while (measureStart <= LastTick && timeSignatureIndex < timeSignatureRanges.Count);

            // Remove a trailing empty measure
            if (measures.Count > 0 && measures[measures.Count - 1].IsEmpty)
                measures.RemoveAt(measures.Count - 1);

            // Flags for rendering the measure signatures
            if (measures.Count > 0)
            {
                // The first measure is always flagged so the opening signatures are drawn; later
                // measures are flagged only where their signature differs, by !=, from the last
                // flagged one.
                TimeSignature prevMTTS = measures[0].TimeSignature;
                measures[0].IsTimeSignatureChange = true;
                for (int i = 1; i < measures.Count; ++i)
                {
                    TimeSignature tts = measures[i].TimeSignature;
                    if (tts != prevMTTS)
                    {
                        measures[i].IsTimeSignatureChange = true;
                        prevMTTS = tts;
                    }
                }

                KeySignature prevMKS = measures[0].KeySignature;
                measures[0].IsKeySignatureChange = true;
                for (int i = 1; i < measures.Count; ++i)
                {
                    KeySignature ks = measures[i].KeySignature;
                    if (ks != prevMKS)
                    {
                        measures[i].IsKeySignatureChange = true;
                        prevMKS = ks;
                    }
                }
            }
        }

        /// <summary>
        /// Later events at the same tick either replace or add a range. Tempo keeps the last value
        /// seen, key signature replaces only a key with no sharps or flats, and time signatures are
        /// always appended.
        /// </summary>
        private void BuildRanges()
        {
            tempoRanges.Clear();
            timeSignatureRanges.Clear();
            keySignatureRanges.Clear();

            foreach (MidiSongEvent e in Events)
            {
                if (e.Type == MidiSongEventType.Tempo)
                {
                    // Tempo events at the same tick collapse into one range holding the last
                    // value.
                    if (tempoRanges.Count > 0 && tempoRanges[tempoRanges.Count - 1].Min == e.Tick)
                    {
                        LongRange<float> last = tempoRanges[tempoRanges.Count - 1];
                        last.Data = e.Tempo;
                    }
                    else
                        tempoRanges.Add(new LongRange<float>(e.Tempo, e.Tick, long.MaxValue));
                }
                else if (e.Type == MidiSongEventType.TimeSignature)
                    timeSignatureRanges.Add(new LongRange<TimeSignature>(e.TimeSignature, e.Tick, long.MaxValue));
                else if (e.Type == MidiSongEventType.KeySignature)
                {
                    if (keySignatureRanges.Count > 0 && keySignatureRanges[keySignatureRanges.Count - 1].Min == e.Tick)
                    {
                        var last = keySignatureRanges[keySignatureRanges.Count - 1];
                        // A non-zero key already recorded at this tick is kept over a later one.
                        if (last.Data.SharpsFlats == 0)
                            last.Data = e.KeySignature;
                    }
                    else
                        keySignatureRanges.Add(new LongRange<KeySignature>(e.KeySignature, e.Tick, long.MaxValue));
                }
            }

            // Fix ranges ends based on next range start
            for (int i = 0; i < (tempoRanges.Count - 1); i++)
                tempoRanges[i].Max = tempoRanges[i + 1].Min - 1;

            // Example with tempo events at 480 and 960 and LastTick 3000: the fix loop gives [480,
            // 959], the insert adds [0, 479] at 120, and the last range becomes [960, 3000].
            if (tempoRanges.Count == 0)
                tempoRanges.Insert(0, new LongRange<float>(120f, 0, LastTick));
            else if (tempoRanges[0].Min != 0)
                tempoRanges.Insert(0, new LongRange<float>(120f, 0, tempoRanges[0].Min - 1));
            // Overwrites the long.MaxValue placeholder, or the LastTick just inserted when there
            // were no tempo events.
            tempoRanges[tempoRanges.Count - 1].Max = LastTick; // asign last one to length of song

            // Fix ranges ends based on next range start
            for (int i = 0; i < (timeSignatureRanges.Count - 1); i++)
                timeSignatureRanges[i].Max = timeSignatureRanges[i + 1].Min - 1;

            // Time signatures follow the same pattern, with TimeSignature.Default covering the
            // span before the first one.
            if (timeSignatureRanges.Count == 0)
                timeSignatureRanges.Insert(0, new LongRange<TimeSignature>(TimeSignature.Default, 0, LastTick));
            else if (timeSignatureRanges[0].Min != 0)
                timeSignatureRanges.Insert(0, new LongRange<TimeSignature>(TimeSignature.Default, 0,
                    timeSignatureRanges[0].Min - 1));
            timeSignatureRanges[timeSignatureRanges.Count - 1].Max = LastTick;
                // asign last one to length of song

            // Fix ranges ends based on next range start
            for (int i = 0; i < (keySignatureRanges.Count - 1); i++)
                keySignatureRanges[i].Max = keySignatureRanges[i + 1].Min - 1;

            // Key signatures follow the same pattern, with KeySignature.Default covering the span
            // before the first one.
            if (keySignatureRanges.Count == 0)
                keySignatureRanges.Insert(0, new LongRange<KeySignature>(KeySignature.Default, 0, LastTick));
            else if (keySignatureRanges[0].Min != 0)
                keySignatureRanges.Insert(0, new LongRange<KeySignature>(KeySignature.Default, 0,
                    keySignatureRanges[0].Min - 1));
            keySignatureRanges[keySignatureRanges.Count - 1].Max = LastTick;
                // asign last one to length of song
        }

        /// <summary>
        /// Linear scan that returns the first range containing tick and reports its Min. A tick
        /// outside 0 to LastTick falls back to KeySignature.Default with change tick 0.
        /// </summary>
        private KeySignature GetKeySignatureAt(long tick, out long tickWhereChangedOccured)
        {
            tickWhereChangedOccured = 0;

            foreach (LongRange<KeySignature> range in keySignatureRanges)
                if (range.Contains(tick))
                {
                    tickWhereChangedOccured = range.Min;
                    return range.Data;
                }

            return KeySignature.Default;
        }

        /// <summary>
        /// Same lookup over tempo ranges, falling back to 120 with change tick 0.
        /// </summary>
        private float GetTempoAt(long tick, out long tickWhereChangedOccured)
        {
            tickWhereChangedOccured = 0;
            int count = tempoRanges.Count;
            for (int i = 0; i < count; i++)
            {
                LongRange<float> range = tempoRanges[i];
                if (!range.Contains(tick))
                    continue;

                tickWhereChangedOccured = range.Min;
                return range.Data;
            }

            return 120;
        }

        /// <summary>
        /// Same lookup over time signature ranges, falling back to TimeSignature.Default.
        /// </summary>
        private TimeSignature GetTimeSignatureAt(long tick, out long tickWhereChangedOccured)
        {
            tickWhereChangedOccured = 0;
            int count = timeSignatureRanges.Count;
            for (int i = 0; i < count; i++)
            {
                LongRange<TimeSignature> range = timeSignatureRanges[i];
                if (!range.Contains(tick))
                    continue;

                tickWhereChangedOccured = range.Min;
                return range.Data;
            }

            return TimeSignature.Default;
        }

        #endregion
    }
}

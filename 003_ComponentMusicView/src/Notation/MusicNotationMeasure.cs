/*
 * Builds the notation for one measure of one MIDI channel. Notes are snapped into equal time
 * buckets, and notes that share a bucket merge into one chord. Each chord's span is then turned
 * into written durations, ties and rests, and the rest of the layout (beams, accidentals, dots,
 * triplet groups, guitar and bass notes, chord symbols and note-name lyrics) is derived from that.
 * The constructor runs these steps in a fixed order because each step reads what earlier ones
 * produced. A chord that sounds past the measure end reaches the next measure through
 * previousMeasure. previousHarmonyChord and accidentsBuffer are static and shared by all
 * instances, so measures have to be built one after another in song order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Component_MusicView.Songs;

namespace Component_MusicView.Notation
{
    public class MusicNotationMeasure
    {
        /// <summary>
        /// Last untransposed chord symbol seen by InitializeHarmonies, carried from measure to
        /// measure. It is set to null whenever measure 1 is built.
        /// </summary>
        static string previousHarmonyChord;

        readonly List<MusicNotationBeamGroup> beamGroups;
        readonly List<MusicNotationChord> chords = new List<MusicNotationChord>();
        /// <summary>
        /// Number of equal time slots the measure is split into; a note's start tick is snapped to
        /// one slot.
        /// </summary>
        readonly int bucketCount;
        /// <summary>
        /// Length of one bucket in duration units: 1/8, or 1/12 when the measure has triplets.
        /// </summary>
        readonly float bucketDuration;
        readonly long measureEnd;
        readonly int measureNumber;
        readonly long measureStart;
        readonly MidiSongMeasure midiSongMeasure;
        readonly MusicNotationSong musicNotationSong;
        readonly long ticksPerBeat;
        readonly List<MusicNotationHarmony> harmonies = new List<MusicNotationHarmony>();
        readonly List<MusicNotationLyrics> indianNoteNames = new List<MusicNotationLyrics>();
        readonly List<MusicNotationLyrics> westernNoteNames = new List<MusicNotationLyrics>();
        readonly List<MusicNotationTripletGroup> tripletGroups;
        int chordSubdivisions;
        /// <summary>
        /// Clone of the measure's last sounding chord, with SoundDuration set to the part that runs
        /// past the measure end; the next measure's constructor reads it.
        /// </summary>
        MusicNotationChord chordThatExceedsMeasureEnd;
        bool hasTriplets;
        KeySignature keySignature;
        int tabSubdivisions;
        TimeSignature timeSignature;

        public readonly bool isBassClef;

        public MusicNotationMeasure(MusicNotationSong musicNotationSong,
                                    MidiSongMeasure midiSongMeasure, MusicNotationMeasure previousMeasure,
                                    int channel, int tranpose, bool? preferFlats, bool isBass)
        {
            this.musicNotationSong = musicNotationSong;
            this.midiSongMeasure = midiSongMeasure;
            isBassClef = isBass;
            var songKeySignature = midiSongMeasure.KeySignature;
            keySignature = KeySignature.Transpose(songKeySignature, tranpose);
            timeSignature = midiSongMeasure.TimeSignature;
            measureNumber = midiSongMeasure.MeasureNumber;
            measureStart = midiSongMeasure.StartTick;
            measureEnd = midiSongMeasure.EndTick;
            ticksPerBeat = midiSongMeasure.Song.TicksPerBeat;
            var notes = midiSongMeasure.GetNotes(channel).ToArray();

            // A single triplet-timed note switches the whole measure to the finer triplet grid.
            hasTriplets = notes.Any(note => MusicNotationHelper.IsTriplet(note.Tick, ticksPerBeat));

            bucketCount = midiSongMeasure.GetMaxSubdivisions();
            bucketDuration = 1 / 8f;
            if (hasTriplets)
            {
                // Integer math: 32 buckets become 96/2 = 48, and bucketDuration 1/8 becomes 2/24 =
                // 1/12, so the measure's total length stays 4.
                bucketCount *= 3;
                bucketCount /= 2;
                bucketDuration *= 2;
                bucketDuration /= 3;
            }

            var buckets = new MusicNotationChord[bucketCount];

            for (var i = 0; i < notes.Length; i++)
            {
                var note = notes[i];
                // The transposed pitch must stay within the MIDI range 0..127, otherwise the note
                // is dropped.
                var position = note.Note + tranpose;
                if (position < 0 || position > 127)
                {
                    continue;
                }

                // Example: start 0, end 1919, note at tick 960 and 32 buckets gives display
                // 0.5003, 16.01 rounds to bucket 16; the clamp keeps late ticks in the last
                // bucket.
                var display = (note.Tick - measureStart) / (float)(measureEnd - measureStart);
                var j = Mathf.Clamp(Mathf.RoundToInt(display * BucketCount), 0, BucketCount - 1);
                var notationChord = buckets[j];
                if (notationChord == null)
                {
                    notationChord = new MusicNotationChord(this) {Index = j};
                    buckets[j] = notationChord;
                }

                // Notes landing in the same bucket stack into one chord.
                notationChord.Add(new MusicNotationNote(notationChord, position, isBassClef));

                // Converts ticks to bucket units. With 1920 ticks and 32 buckets TicksPerBucket is
                // 60, so 480 ticks is 8 buckets, 8 × 1/8 = 1.0. The chord keeps the longest of its
                // notes.
                var duration = (float)note.Duration / TicksPerBucket * BeatsPerBucket;
                if (duration > notationChord.SoundDuration)
                {
                    notationChord.SoundDuration = duration;
                }
            }

            // Bucket 0 is always filled so that InitializeDurations covers the measure start. It
            // becomes either the tied continuation of the previous measure's overhanging chord,
            // shown only in staff notation, or an empty chord that later turns into a rest.
            if (buckets[0] == null)
            {
                if (previousMeasure != null && previousMeasure.chordThatExceedsMeasureEnd != null)
                {
                    buckets[0] = previousMeasure.chordThatExceedsMeasureEnd.Clone(this);
                    buckets[0].TieWithPreviousMeasure = true;
                    buckets[0].HideFromTab = true;
                }
                else
                {
                    buckets[0] = new MusicNotationChord(this);
                }
            }

            foreach (var bucket in buckets)
            {
                bucket?.InitializeEnharmonics(preferFlats);
            }

            // InitializeDurations can put tied clone chords into later buckets, so the chords list
            // is collected only after it, in bucket order.
            InitializeDurations(buckets);

            foreach (var bucket in buckets)
            {
                if (bucket != null)
                {
                    this.chords.Add(bucket);
                }
            }

            // Beam groups receive the whole bucket array, nulls included, so that bucket positions
            // are preserved.
            beamGroups = MusicNotationBeamGroup.CreateBeamGroups(buckets, ticksPerBeat, TicksPerBucket, timeSignature);
            foreach (var beamGroup in beamGroups)
            {
                beamGroup.Initialize();
            }

            // Accidentals are computed once all chords, clones included, are final.
            InitializeAccidentals();

            foreach (var chord in this.chords)
            {
                chord.InitializeDots();
            }

            if (hasTriplets)
            {
                // Triplet grouping reads the durations and ties set above; its Initialize can turn
                // a tied first chord into a rest.
                tripletGroups = MusicNotationTripletGroup.CreateTripletGroups(this.chords);
            }
            else
            {
                tripletGroups = new List<MusicNotationTripletGroup>();
            }

            foreach (var tripletGroup in tripletGroups)
            {
                tripletGroup.Initialize();
            }

            foreach (var chord in this.chords)
            {
                chord.InitializeGuitarAndBassNotes();
            }

            // showRepeatedChords is passed as true, so every chord symbol in the data is shown
            // even if it repeats the previous one.
            InitializeHarmonies(midiSongMeasure, true, tranpose, preferFlats);

            // Tab subdivisions depend only on which buckets are occupied.
            tabSubdivisions = MusicNotationHelper.CalculateSubdivisions(buckets.Select(bucket => bucket != null).ToArray());
            foreach (var bucket in buckets)
            {
                if (bucket == null)
                {
                    continue;
                }

                // Tie continuations, carried-over chords and rests get no note name, so each name
                // appears once at the chord's first written position.
                if (bucket.TiePrevious != null)
                {
                    continue;
                }

                if (bucket.HideFromTab)
                {
                    continue;
                }

                var count = bucket.Notes.Count;
                if (count == 0)
                {
                    continue;
                }

                // Only the last note of the chord is named.
                var notationNote = bucket.Notes[count - 1];

                var relativeMashtiIndex = 0;

                // The Indian name uses the untransposed pitch, measured against the song's
                // original key base note plus 60.
                var indianNoteName =
                    NoteNameHelper.MidiToIndianName(notationNote.Note - tranpose, songKeySignature.BaseNote + 60 + relativeMashtiIndex);
                indianNoteNames.Add(new MusicNotationLyrics
                {
                    Displacement = bucket.Displacement,
                    Text = indianNoteName
                });

                // The Western name uses the transposed pitch, spelled with the song-wide flat
                // preference.
                var westernNoteName = NoteNameHelper.MidiToWesternName(notationNote.Note, preferFlats);
                westernNoteNames.Add(new MusicNotationLyrics
                {
                    Displacement = bucket.Displacement,
                    Text = westernNoteName
                });
            }
        }

        public IEnumerable<MusicNotationBeamGroup> BeamGroups => beamGroups;

        public float BeatsPerBucket => bucketDuration;

        public int BucketCount => bucketCount;

        public IList<MusicNotationChord> Chords => chords;

        public int ChordSubdivisions => chordSubdivisions;

        /// <summary>
        /// Fraction of the measure taken by one beat, for example 480 / 1920 = 0.25.
        /// </summary>
        public float DisplacementPerBeat => ticksPerBeat / (float)TicksInMeasure;

        public IList<MusicNotationHarmony> Harmonies => harmonies;

        public IList<MusicNotationLyrics> IndianNoteNames => indianNoteNames;

        /// <summary>
        /// True when there are no chords or only empty chords, as in a measure of rests.
        /// </summary>
        public bool IsEmpty => !Chords.Any() || Chords.All(c => c.Count == 0);

        public bool IsKeySignatureChange => midiSongMeasure.IsKeySignatureChange;

        public bool IsTimeSignatureChange => midiSongMeasure.IsTimeSignatureChange;

        public KeySignature KeySignature => keySignature;

        public float TabSudvisions => tabSubdivisions;

        /// <summary>
        /// The end tick counts as part of the measure, hence the +1.
        /// </summary>
        public long TicksInMeasure => measureEnd - measureStart + 1;

        /// <summary>
        /// Integer division: 1920 ticks / 48 buckets = 40 ticks per bucket, and any remainder is
        /// dropped.
        /// </summary>
        public long TicksPerBucket => TicksInMeasure / BucketCount;

        public TimeSignature TimeSignature => timeSignature;

        public IEnumerable<MusicNotationTripletGroup> TripletGroups => tripletGroups;

        public IList<MusicNotationLyrics> WesternNoteNames => westernNoteNames;

        /// <summary>
        /// Maps a doubled staff line (IntLine) to the accidental currently in effect there. It is
        /// static and cleared at the start of every call.
        /// </summary>
        static readonly Dictionary<int, int> accidentsBuffer = new Dictionary<int, int>();

        void InitializeAccidentals()
        {
            accidentsBuffer.Clear();
            // Seeds the key signature's accidental (+1 for sharps, -1 for flats) on each
            // key-signature position and on the same step three octaves up and down; j × 7 moves
            // by an octave of staff steps.
            if (keySignature.SharpsFlats != 0)
            {
                var keySignatureAccidental = keySignature.SharpsFlats > 0 ? 1 : -1;

                var positions =
                    KeySignatureHelper.GetPositions(keySignature, isBassClef);
                foreach (var position in positions)
                {
                    var intPosition = (int)(position * 2);
                    for (var j = -3; j <= 3; j++)
                    {
                        accidentsBuffer[intPosition + j * 7] = keySignatureAccidental;
                    }
                }
            }

            // Example in one sharp: an unaltered note on a sharpened line differs from the
            // buffered +1, so it gets a sign. Its 0 is then recorded, so a second such note later
            // in the measure gets no sign.
            foreach (var notationChord in Chords)
            {
                foreach (var notationNote in notationChord.Notes)
                {
                    var dictionaryAccidental = accidentsBuffer.ContainsKey(notationNote.IntLine)
                                                   ? accidentsBuffer[notationNote.IntLine]
                                                   : 0;
                    var noteAccidental = notationNote.Accidental;
                    if (dictionaryAccidental != noteAccidental)
                    {
                        notationChord.AccidentalGroup.Add(noteAccidental, notationNote.Line);
                    }

                    accidentsBuffer[notationNote.IntLine] = noteAccidental;
                }

                // Each chord's group is finalized after all of its notes are checked.
                notationChord.AccidentalGroup.Initialize();
            }
        }

        /// <summary>
        /// Turns each chord's bucket span into a list of written durations, splits long ones into
        /// tied clones, and marks rests.
        /// </summary>
        void InitializeDurations(MusicNotationChord[] buckets)
        {
            var bucketDurationLists = new List<MusicNotationDuration>[buckets.Length];

            // Convert single-tick bucket durations to something that is closer to music notation
            var currentEmpty = 0;
            var sawFirstChordFromEnd = true;
            // Walks backwards so currentEmpty counts the chord's own bucket plus the empty ones
            // after it. Example: chords in buckets 0 and 4 of 8 at 1/8 each get a span of 4 × 1/8
            // = 0.5.
            for (var i = buckets.Length - 1; i >= 0; i--)
            {
                currentEmpty++;

                var notationChord = buckets[i];
                if (notationChord != null)
                {
                    var finalDuration = BeatsPerBucket * currentEmpty;
                    var bucketDurationList = MusicNotationHelper.SubdivideDuration(finalDuration, hasTriplets);

                    var isEmpty = notationChord.Notes.Count == 0;
                    // Only the last chord in the measure can carry over; it is carried when it
                    // sounds at least 1/16 past its span.
                    if (sawFirstChordFromEnd)
                    {
                        sawFirstChordFromEnd = false;

                        // For sustained duration to be carried over to next measure
                        if (!isEmpty)
                        {
                            var exceeds = notationChord.SoundDuration - finalDuration;
                            if (exceeds >= 1 / 16f)
                            {
                                chordThatExceedsMeasureEnd = notationChord.Clone(this);
                                chordThatExceedsMeasureEnd.SoundDuration = exceeds;
                            }
                        }
                    }

                    // Adjusts the split according to where the chord starts in the measure (its
                    // Displacement).
                    MusicNotationHelper.NormalizeDurationList(bucketDurationList, notationChord.Displacement,
                                                              DisplacementPerBeat,
                                                              musicNotationSong.UseComplexSubdivisions);

                    if (!isEmpty)
                    {
                        // Shorten a long note followed by a rest when it sounds for much less than its written length
                        if (!bucketDurationList[0].IsTriplet && bucketDurationList[0].BaseDuration >= 0.9f)
                        {
                            var originalDuration = bucketDurationList[0].FullDuration;
                            var withDot = bucketDurationList[0].IsDot;
                            // Dotted case: full 1.5 and sound 0.4 (below 0.34 × 1.5 = 0.51) gives
                            // a 0.5 note plus a 1.0 rest. Sound 0.8 (below 1.005) gives a 1.0 note
                            // plus a 0.5 rest.
                            if (withDot)
                            {
                                if (notationChord.SoundDuration < originalDuration * 0.67f)
                                {
                                    bucketDurationList[0].IsDot = false;
                                    bucketDurationList.Insert(1, bucketDurationList[0].Clone());
                                    bucketDurationList[1].IsRest = true;
                                    var changeIndex = notationChord.SoundDuration < originalDuration * 0.34f ? 0 : 1;
                                    bucketDurationList[changeIndex].BaseDuration *= 0.5f;
                                }
                            }
                            else
                            {
                                // Undotted case: base 1 and sound 0.4 (below 0.51) gives a 0.5
                                // note plus a 0.5 rest.
                                if (notationChord.SoundDuration < originalDuration * 0.51f)
                                {
                                    bucketDurationList[0].BaseDuration *= 0.5f;
                                    bucketDurationList.Insert(1, bucketDurationList[0].Clone());
                                    bucketDurationList[1].IsRest = true;
                                }
                            }
                        }
                    }

                    var soundDuration = 0f;
                    var areSucceedingIndicesForcedRest = false;
                    // An empty chord makes every piece a rest. Otherwise the first piece stays as
                    // set, and once any later piece is a rest every piece after it is too. A piece
                    // sounds only if the chord's sound reaches past the pieces before it: pieces
                    // [0.5, 0.25] with sound 0.6 keep the second piece, and with sound 0.4 make it
                    // a rest.
                    for (var j = 0; j < bucketDurationList.Count; j++)
                    {
                        if (isEmpty)
                        {
                            bucketDurationList[j].IsRest = true;
                        }
                        else
                        {
                            if (j == 0)
                            {
                                continue;
                            }

                            areSucceedingIndicesForcedRest |= bucketDurationList[j].IsRest;
                            if (areSucceedingIndicesForcedRest)
                            {
                                bucketDurationList[j].IsRest = true;
                            }
                            else
                            {
                                soundDuration += bucketDurationList[j - 1].FullDuration;
                                if (notationChord.SoundDuration > soundDuration)
                                {
                                    bucketDurationList[j].IsRest = false;
                                }
                                else
                                {
                                    bucketDurationList[j].IsRest = true;
                                }
                            }
                        }
                    }

                    bucketDurationLists[i] = bucketDurationList;

                    // Reset so the next chord to the left measures its span from its own bucket.
                    currentEmpty = 0;
                }
            }

            // Try to join  durations
            foreach (var bucketDurationList in bucketDurationLists)
            {
                if (bucketDurationList == null)
                {
                    continue;
                }

                // Convert two connecting sample by default to a dot
                if (bucketDurationList.Count > 1)
                {
                    for (var j = 0; j < bucketDurationList.Count - 1; j++)
                    {
                        var mainDuration = bucketDurationList[j];
                        var followingDuration = bucketDurationList[j + 1];
                        if (mainDuration.IsRest || followingDuration.IsRest)
                        {
                            continue;
                        }

                        if (mainDuration.IsDot || followingDuration.IsDot)
                        {
                            continue;
                        }

                        // Example: 0.5 followed by 0.25 becomes a dotted 0.5 and the second piece
                        // is removed.
                        if (Mathf.Approximately(mainDuration.BaseDuration, followingDuration.BaseDuration * 2))
                        {
                            mainDuration.IsDot = true;
                            bucketDurationList.RemoveAt(j + 1);
                        }
                    }
                }
            }

            // Assign back to the buckets
            for (var i = 0; i < buckets.Length; i++)
            {
                var bucketDurationList = bucketDurationLists[i];
                if (bucketDurationList == null)
                {
                    continue;
                }

                var mainBucket = buckets[i];
                var lastBucket = mainBucket;
                for (var j = 0; j < bucketDurationList.Count; j++)
                {
                    if (j == 0)
                    {
                        mainBucket.Duration.Assign(bucketDurationList[j]);
                    }
                    else
                    {
                        // Each extra piece becomes a cloned chord placed after the previous piece:
                        // a previous full duration of 0.75 with 1/8 buckets moves the index 6
                        // buckets on. The clones are linked by ties.
                        var newBucket = mainBucket.Clone(this);
                        newBucket.Index = lastBucket.Index + Mathf.FloorToInt(lastBucket.Duration.FullDuration / BeatsPerBucket);
                        buckets[newBucket.Index] = newBucket;
                        newBucket.Duration.Assign(bucketDurationList[j]);
                        lastBucket.TieNext = newBucket;
                        newBucket.TiePrevious = lastBucket;

                        lastBucket = newBucket;
                    }
                }
            }

            // Rests are applied only after the tie chains are built, so that tied clones are
            // turned into rests as well.
            foreach (var bucket in buckets)
            {
                if (bucket != null && bucket.Duration.IsRest)
                {
                    bucket.TurnRest();
                }
            }
        }

        /// <summary>
        /// Reads this measure's chord symbols and sets chordSubdivisions from the beats they fall
        /// on. The early returns leave chordSubdivisions at zero.
        /// </summary>
        void InitializeHarmonies(MidiSongMeasure measureData, bool showRepeatedChords, int transpose, bool? preferFlats)
        {
            // Measure 1 starts a new pass, so the carried chord from an earlier build is dropped.
            if (measureNumber == 1)
            {
                previousHarmonyChord = null;
            }

            var chordsData = musicNotationSong.ChordsData;
            if (chordsData == null || chordsData.Count == 0)
            {
                return;
            }

            // chordsData holds one list per measure and is indexed from zero, while measure
            // numbers start at 1.
            var songChordsDataIndex = measureData.MeasureNumber - 1;
            if (songChordsDataIndex >= chordsData.Count)
            {
                return;
            }

            var chords = chordsData[songChordsDataIndex];

            var numerator = midiSongMeasure.TimeSignature.Numerator;
            // One flag per beat of the time signature.
            var hasChord = new bool[numerator];
            for (var i = 0; i < numerator; i++)
            {
                hasChord[i] = false;
            }

            // A carried chord, kept untransposed, fills an empty or non-chord first beat. This
            // changes the shared chordsData list in place, so repeated builds see the inserted chord.
            if (showRepeatedChords && GuitarHelper.IsChord(previousHarmonyChord))
            {
                if (chords.Count == 0)
                {
                    chords.Add(previousHarmonyChord);
                }
                else if (!GuitarHelper.IsChord(chords[0]))
                {
                    chords[0] = previousHarmonyChord;
                }
            }

            for (var i = 0; i < chords.Count; i++)
            {
                var chord = chords[i];
                if (!GuitarHelper.IsChord(chord))
                {
                    continue;
                }

                // Symbols are spread evenly: with 4 entries, entry 2 gets Displacement 0.5, which
                // marks beat round(0.5 × 4) = 2 of a 4-beat measure.
                if (showRepeatedChords || chord != previousHarmonyChord)
                {
                    var harmony = new MusicNotationHarmony
                    {
                        Chord = GuitarHelper.TransposeChord(chord, transpose, preferFlats), Displacement = i / (float)chords.Count
                    };
                    harmonies.Add(harmony);
                    var index = Mathf.Clamp(Mathf.RoundToInt(harmony.Displacement * numerator), 0,
                                            numerator - 1);
                    hasChord[index] = true;
                }

                // The untransposed symbol is stored, so the next measure compares and inserts it
                // before transposing.
                previousHarmonyChord = chord;
            }

            // At least 1, even when no beat holds a chord.
            chordSubdivisions = Mathf.Max(MusicNotationHelper.CalculateSubdivisions(hasChord), 1);
        }
    }
}

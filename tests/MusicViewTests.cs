/*
 * Builds small MIDI songs in memory with NAudio and checks the music view code against them. It
 * covers MidiSong's measures, tempos and key signatures, and MusicNotationSong's per-measure
 * notation and lyrics. It also checks MusicView's bars and playback marker in score, tab and
 * karaoke modes, and harmony names in ScoreView. Note and Midi turn event lists into a Song
 * through a real MIDI export and parse. TestSong and TestNotation give the shared example, while
 * View and Prefab assemble a MusicView from generated sprites and measure templates. Tests that
 * create views destroy them at the end.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Component_Gakufu;
using Component_MusicView.Notation;
using Component_MusicView.Songs;
using Component_MusicView.Viewer;
using NAudio.Midi;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Song = Component_SongPlayer.Song;
using static briraTix.Tests.ScreensTests;

namespace briraTix.Tests
{
    /// <summary>
    /// Shares the PlayerLoop collection, so these view tests never run in parallel with the other
    /// scene tests.
    /// </summary>
    [Collection("PlayerLoop")]
    public class MusicViewTests
    {
        /// <summary>
        /// Returns a note-on with velocity 100 and its matching note-off, which NAudio places
        /// length ticks later, both tagged with their track.
        /// </summary>
        static IEnumerable<(int, MidiEvent)> Note(int track, long tick, int channel, int note, int length)
        {
            var on = new NoteOnEvent(tick, channel, note, 100, length);
            return new (int, MidiEvent)[] { (track, on), (track, on.OffEvent) };
        }

        /// <summary>
        /// Writes a format 1 file at 480 ticks per quarter, with the key signature on track 0
        /// (positive counts sharps, negative flats). Every track used, and track 0, ends at the
        /// latest event time, then the bytes are parsed by Song.FromData. At least one event must
        /// be passed, since Max on an empty list throws.
        /// </summary>
        static Song Midi(int sharpsFlats, params IEnumerable<(int, MidiEvent)>[] parts)
        {
            var events = new MidiEventCollection(1, 480);
            events.AddEvent(new KeySignatureEvent(sharpsFlats, 0, 0), 0);
            var all = parts.SelectMany(p => p).ToList();
            all.ForEach(e => events.AddEvent(e.Item2, e.Item1));
            // Append(0) ends track 0, which holds the key signature, even when no part uses it.
            foreach (var track in all.Select(e => e.Item1).Append(0).Distinct())
            {
                events.AddEvent(new MetaEvent(MetaEventType.EndTrack, 0, all.Max(e => e.Item2.AbsoluteTime)), track);
            }

            events.PrepareForExport();
            var stream = new MemoryStream();
            MidiFile.Export(stream, events);
            return Song.FromData(stream.ToArray());
        }

        /// <summary>
        /// 3/4 at 120 in G major, then 4/4 at 90: a melody on channel 1 (F natural, F sharp, a triplet, a note
        /// tied into bar 3) with MIDI lyrics, and a chord on channel 2.
        /// </summary>
        static Song TestSong()
        {
            // A tempo of 500000 microseconds per quarter is 120 BPM, and 666666 is about 90. Time
            // signature denominators are powers of two, so 2 means quarters. The 4/4 change at
            // tick 1440 comes after three quarters of 480 ticks.
            var meta = new (int, MidiEvent)[]
            {
                (0, new TempoEvent(500000, 0)), (0, new TimeSignatureEvent(0, 3, 2, 24, 8)),
                (0, new TimeSignatureEvent(1440, 4, 2, 24, 8)), (0, new TempoEvent(666666, 1440)),
                (1, new TextEvent("Hel-", MetaEventType.Lyric, 0)), (1, new TextEvent("lo", MetaEventType.Lyric, 480)),
                (1, new TextEvent("world", MetaEventType.Lyric, 1440))
            };
            // Bar 1 (0 to 1440) holds quarters 67, 65, 66, with the chord 60, 64, 65 on track 2
            // for the whole bar. Bar 2 (1440 to 3360) holds three 160-tick notes, a third of a
            // quarter each, then 76 for 960 ticks. 74 runs from 2880 to 3840, past bar 3's start
            // at 3360, so it is tied over.
            return Midi(1, meta, Note(1, 0, 1, 67, 480), Note(1, 480, 1, 65, 480), Note(1, 960, 1, 66, 480),
                        Note(1, 1440, 1, 71, 160), Note(1, 1600, 1, 72, 160), Note(1, 1760, 1, 74, 160), Note(1, 1920, 1, 76, 960),
                        Note(1, 2880, 1, 74, 960), Note(2, 0, 2, 60, 1440), Note(2, 0, 2, 64, 1440), Note(2, 0, 2, 65, 1440));
        }

        /// <summary>
        /// Sprite fields get the sprite and every other field matched by Fields gets an array of 30
        /// copies, so each such field must accept a Sprite array or SetValue throws.
        /// </summary>
        static void Fill(Component component, Sprite sprite)
        {
            foreach (var field in component.GetType().GetFields(Fields))
            {
                field.SetValue(component, field.FieldType == typeof(Sprite) ? sprite : Enumerable.Repeat(sprite, 30).ToArray());
            }
        }

        /// <summary>
        /// Makes a measure template 100 wide with the given height. Each Text or GameObject field
        /// gets a child named after it that carries a Text, assigned either as that Text or as its
        /// GameObject.
        /// </summary>
        static T Prefab<T>(Transform parent, float height) where T : MusicViewMeasure
        {
            var gameObject = Child(parent, typeof(T).Name);
            gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100, height);
            var measure = gameObject.AddComponent<T>();
            foreach (var field in typeof(T).GetFields(Fields).Where(f => f.FieldType == typeof(Text) || f.FieldType == typeof(GameObject)))
            {
                var child = Child(gameObject.transform, field.Name);
                var text = child.AddComponent<Text>();
                field.SetValue(measure, field.FieldType == typeof(Text) ? text : child);
            }

            return measure;
        }

        /// <summary>
        /// Mode and transpose are set before the notation is handed over.
        /// </summary>
        static MusicView View(MusicNotationSong notation, MusicViewMode mode, int transpose)
        {
            // One 16 by 16 sprite cut from a 32 by 32 texture, pivoted at its centre, serves for
            // every sprite field.
            var sprite = Sprite.Create(new Texture2D(32, 32), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f));
            var viewObject = new GameObject("MusicView", typeof(RectTransform));
            viewObject.GetComponent<RectTransform>().sizeDelta = new Vector2(800, 200);
            var view = viewObject.AddComponent<MusicView>();
            view.ScoreSprites = viewObject.AddComponent<ScoreSprites>();
            view.TabSprites = viewObject.AddComponent<TabSprites>();
            Fill(view.ScoreSprites, sprite);
            Fill(view.TabSprites, sprite);
            var content = Child(viewObject.transform, "Content").GetComponent<RectTransform>();
            Set(view, "content", content);
            Set(view, "marker", Child(content, "Marker").GetComponent<RectTransform>());
            Set(view, "scoreMeasurePrefab", Prefab<MusicViewMeasureScore>(viewObject.transform, 60));
            Set(view, "tabMeasurePrefab", Prefab<MusicViewMeasureTab>(viewObject.transform, 100));
            Set(view, "lyricsMeasurePrefab", Prefab<MusicViewMeasureLyrics>(viewObject.transform, 60));
            view.Initialize(false, () => true, () => 2.5f, () => 4);
            view.CurrentMode = mode;
            view.SetTranspose(transpose);
            view.SetNotation(notation);
            return view;
        }

        static T[] Bars<T>(MusicView view) where T : MusicViewMeasure
        {
            // Sorted by X, so index 0 is the leftmost bar.
            return Get<RectTransform>(view, "content").GetComponentsInChildren<T>().OrderBy(b => b.X).ToArray();
        }

        /// <summary>
        /// Bar 1 gets three chord names and three lyric entries, the last a single space; bar 2
        /// gets one of each.
        /// </summary>
        static MusicNotationSong TestNotation()
        {
            var notation = new MusicNotationSong(TestSong());
            notation.SetChords(new List<List<string>> { new List<string> { "G", "D7", "Em" }, new List<string> { "C/E" } });
            notation.SetCsvLyrics(new List<List<string>> { new List<string> { "Hel-", "lo", " " }, new List<string> { "world" } });
            return notation;
        }

        [Fact]
        public void MidiSongHasTheMeasuresTemposAndSignatures()
        {
            // The file ends at 3840, giving three measures: 3/4 from 0, 4/4 from 1440 and 4/4 from
            // 3360. Only the first two start a new signature. The tempo is 120 before 1440 and 90
            // after, and the one-sharp key still holds at 3000.
            var song = MidiSong.FromSong(TestSong());
            Assert.Equal(3, song.Measures.Count);
            Assert.Equal((3, 4), (song.Measures[0].TimeSignature.Numerator, song.Measures[0].TimeSignature.Denominator));
            Assert.Equal((1440L, 4), (song.Measures[1].StartTick, song.Measures[1].TimeSignature.Numerator));
            Assert.Equal(new[] { true, true, false }, song.Measures.Select(m => m.IsTimeSignatureChange));
            Assert.Equal((120f, 90f), (song.GetTempoAt(100), song.GetTempoAt(2000)));
            Assert.Equal(1, song.GetKeySignatureAt(3000).SharpsFlats);
        }

        [Fact]
        public void NotationHasNotesRestsTiesBeamsTripletsAndChords()
        {
            var notation = TestNotation();
            // GetNotation's second argument transposes in semitones and the third picks the
            // measure. A quarter has BaseDuration 1, so bar 1's three quarters give 1 each and
            // carry its three chord names.
            var first = notation.GetNotation(1, 0, 0, false);
            Assert.Equal(new[] { 1f, 1f, 1f }, first.Chords.Select(c => c.Duration.BaseDuration));
            Assert.Equal(new[] { "G", "D7", "Em" }, first.Harmonies.Select(h => h.Chord));
            var second = notation.GetNotation(1, 0, 1, false);
            // The three 160-tick notes form one beamed triplet group of eighths (0.5), and 76,
            // lasting 960 ticks, is a half note (2).
            var triplet = Assert.Single(second.TripletGroups);
            Assert.Equal(new[] { 0.5f, 0.5f, 0.5f }, triplet.Chords.Select(c => c.Duration.BaseDuration));
            Assert.True(triplet.Chords.All(c => c.IsTriplet) && triplet.Chords[0].BeamNext == triplet.Chords[1]);
            Assert.Equal(2f, second.Chords.Single(c => c.Notes.Any(n => n.Note == 76)).Duration.BaseDuration);
            // Bar 3 opens with the part of 74 carried over from bar 2, marked as tied and hidden
            // from the tab. It ends in a rest, because the note stops at 3840, one quarter into
            // the bar.
            var tied = notation.GetNotation(1, 0, 2, false).Chords[0];
            Assert.True(tied.TieWithPreviousMeasure && tied.HideFromTab);
            Assert.Equal(74, tied.Notes.Single().Note);
            Assert.True(notation.GetNotation(1, 0, 2, false).Chords.Last().Duration.IsRest);
            // Up 2 semitones, 67, 65, 66 become 69, 67, 68, and bar 2's C/E becomes D/F♯.
            Assert.Equal(new[] { 69, 67, 68 }, notation.GetNotation(1, 2, 0, false).Chords.Select(c => c.Notes[0].Note));
            Assert.Equal("D/F♯", notation.GetNotation(1, 2, 1, false).Harmonies.Single().Chord);
        }

        [Fact]
        public void MusicViewShowsScoreTabAndLyricsBarsWithAMarkerThatFollowsPlayback()
        {
            var view = View(TestNotation(), MusicViewMode.Score, 0);
            var marker = Get<RectTransform>(view, "marker");
            // Score mode draws three non-empty bars laid end to end, each starting where the
            // previous one ends.
            var bars = Bars<MusicViewMeasureScore>(view);
            Assert.Equal(3, bars.Length);
            Assert.All(bars, bar => Assert.True(bar.mesh.currentVertCount > 0));
            Assert.Equal(bars[0].X + bars[0].Width, bars[1].X);

            // After audio is processed and Update runs, the marker sits halfway through the second
            // bar, at its X plus CalculatePositionX(0.5).
            view.OnAudioProcessed();
            Call(view, "Update");
            Assert.Equal(bars[1].X + bars[1].CalculatePositionX(0.5f), marker.anchoredPosition.x, 3);

            // Guitar tab mode shows three tab bars and reports 6 lines.
            view.CurrentMode = MusicViewMode.GuitarTab;
            view.Show(2);
            var tab = Bars<MusicViewMeasureTab>(view);
            Assert.Equal(3, tab.Length);
            Assert.True(tab[0].mesh.currentVertCount > 0);
            Assert.Equal(6, view.LineCount);

            // Karaoke mode shows "Hel", without its hyphen, as one of the first lyrics bar's
            // texts.
            view.CurrentMode = MusicViewMode.Karaoke;
            view.Show(1);
            var lyrics = Bars<MusicViewMeasureLyrics>(view).First();
            Assert.Contains("Hel", lyrics.GetComponentsInChildren<Text>().Select(t => t.text));
            // Destroyed at once, so the view does not stay in the scene for later tests.
            Object.DestroyImmediate(view.gameObject);
        }

        [Fact]
        public void TabBarsCarryChordsTransposedOnceFitTheirNamesAndDrawOnlyKeptFrets()
        {
            // With no time signature event, bars are 1920 ticks long. Bar 1 holds 70, 74, 77, 82,
            // bar 2 holds 40 and 41, and bar 3 holds 64.
            var notation = new MusicNotationSong(Midi(0, new[] { 70, 74, 77, 82 }.SelectMany(n => Note(1, 0, 1, n, 1920)).ToArray(),
                                                      Note(1, 1920, 1, 40, 1920), Note(1, 1920, 1, 41, 1920), Note(1, 3840, 1, 64, 480)));
            notation.SetChords(new List<List<string>> { new List<string> { "Cmaj7", "Dmaj7" }, new List<string>(), new List<string> { "G" } });
            // Transposed by 2, Cmaj7 Dmaj7 becomes Dmaj7 Emaj7 (shifted once, not twice). Bar 2
            // has no names of its own and repeats the last one, Emaj7, and G becomes A.
            var view = View(notation, MusicViewMode.GuitarTab, 2);
            // Joins, per bar and left to right, the texts of children whose names start with
            // "chord".
            string[] Chords() => Bars<MusicViewMeasureTab>(view).Select(b => string.Join(" ", b.GetComponentsInChildren<Text>().Where(t => t.gameObject.name.StartsWith("chord")).Select(t => t.text))).ToArray();
            Assert.Equal(new[] { "Dmaj7 Emaj7", "Emaj7", "A" }, Chords());

            var bars = Bars<MusicViewMeasureTab>(view);
            // Bar 1's width equals its last name's x, plus 8, plus that name's measured width at
            // half scale, plus 24, so the bar fits its chord names.
            var last = bars[0].GetComponentsInChildren<Text>().Single(t => t.text == "Emaj7");
            Assert.Equal(last.transform.localPosition.x + 8 + TextMeasurements.Get(last, last.text, 1 / 2f) + 24, bars[0].Width, 3);

            // Counts mesh quads, four vertices each, whose third vertex lies 26 right of the
            // first. Bar 1 has 3 for its four notes and bar 2 has 1 for its two, so not every note
            // draws one.
            var vertex = new UIVertex();
            var corners = bars.Select(b => Enumerable.Range(0, b.mesh.currentVertCount).Select(i => { b.mesh.PopulateUIVertex(ref vertex, i); return vertex.position; }).ToArray());
            Assert.Equal(new[] { 3, 1 }, corners.Take(2).Select(c => Enumerable.Range(0, c.Length / 4).Count(q => Mathf.Approximately(c[q * 4 + 2].x - c[q * 4].x, 26))));

            // Back at 0, the names are as given, and bar 2 repeats Dmaj7.
            view.SetTranspose(0);
            Assert.Equal(new[] { "Cmaj7 Dmaj7", "Dmaj7", "G" }, Chords());
            Object.DestroyImmediate(view.gameObject);
        }

        [Fact]
        public void AugmentedChordWithASharpSeventhKeepsItsNameWhenTheScoreIsLoadedAgain()
        {
            // The MusicXML harmony is an augmented C with an added seventh raised a semitone. Its
            // shown name, "CΔ7  (♯5)" with two spaces, must be the same after Reload.
            var scoreView = new GameObject("Score", typeof(RectTransform)).AddComponent<ScoreView>();
            scoreView.Load(GakufuTests.NewMusicFont(), new ScoreData(@"<score-partwise><part-list><score-part id=""P1""/></part-list><part id=""P1""><measure number=""1"">
                <attributes><divisions>1</divisions><time><beats>4</beats><beat-type>4</beat-type></time><clef><sign>G</sign><line>2</line></clef></attributes>
                <harmony><root><root-step>C</root-step></root><kind>augmented</kind><degree><degree-value>7</degree-value><degree-alter>1</degree-alter><degree-type>add</degree-type></degree></harmony>
                <note><pitch><step>C</step><octave>5</octave></pitch><duration>4</duration><voice>1</voice><type>whole</type></note></measure></part></score-partwise>"), 0);
            string Name() => Get<string>(scoreView.Measures[0].Columns[0].HarmonyViews.Values.Single(), "text").Trim();
            Assert.Equal("CΔ7  (♯5)", Name());
            scoreView.Reload();
            Assert.Equal("CΔ7  (♯5)", Name());
            Object.DestroyImmediate(scoreView.gameObject);
        }

        [Fact]
        public void AccidentalsFollowTheKeyAndTheMeasure()
        {
            var notation = new MusicNotationSong(TestSong());
            var first = notation.GetNotation(1, 0, 0, false);
            var accidentals = first.Chords.Select(c => c.AccidentalGroup.Accidentals.Select(a => a.Accidental).ToArray()).ToArray();
            Assert.Equal(new[] { new int[0], new[] { 0 }, new[] { 1 } }, accidentals);
            Assert.Equal(new[] { 1f, 0.5f, 0.5f }, first.Chords.Select(c => c.Notes[0].Line));
            Assert.Equal(new[] { 4f }, KeySignatureHelper.GetPositions(first.KeySignature, false));

            // Up 2 semitones the key becomes three sharps at positions 4, 2.5, 4.5; with true as
            // the last argument each position is one lower.
            var transposed = notation.GetNotation(1, 2, 0, false);
            Assert.Equal(3, transposed.KeySignature.SharpsFlats);
            Assert.Equal(new[] { 4f, 2.5f, 4.5f }, KeySignatureHelper.GetPositions(transposed.KeySignature, false));
            Assert.Equal(new[] { 3f, 1.5f, 3.5f }, KeySignatureHelper.GetPositions(transposed.KeySignature, true));

            var flats = new MusicNotationSong(Midi(-1, Note(1, 0, 1, 70, 480), Note(1, 480, 1, 71, 480)));
            var measure = flats.GetNotation(1, 0, 0, false);
            Assert.Equal((2f, -1), (measure.Chords[0].Notes[0].Line, measure.Chords[0].Notes[0].Accidental));
            Assert.False(measure.Chords[0].HasAccidentals);
            Assert.Equal(new[] { 0 }, measure.Chords[1].AccidentalGroup.Accidentals.Select(a => a.Accidental));
            // In C major, 60 and 61 together sit on lines -1 and -0.5, with 61 written as a flat
            // (-1) rather than a sharp on C's line.
            var sameLine = new MusicNotationSong(Midi(0, Note(1, 0, 1, 60, 480), Note(1, 0, 1, 61, 480))).GetNotation(1, 0, 0, false);
            Assert.Equal(new[] { (-1f, 0), (-0.5f, -1) }, sameLine.Chords[0].Notes.Select(n => (n.Line, n.Accidental)));
            Assert.Equal(2f, flats.GetNotation(1, -20, 0, true).Chords[0].Notes[0].Line);
        }

        [Fact]
        public void ChordNotesGetOneStringEachOnGuitarAndBass()
        {
            // Each note of the track 2 chord gets its own string and fret: 65 on string 5 fret 1,
            // 64 on string 4 fret 5, 60 on string 3 fret 5. The first note's bass position is
            // string 3 fret 17, and note 30 gets string -1.
            var chord = new MusicNotationSong(TestSong()).GetNotation(2, 0, 0, false).Chords[0];
            var guitar = chord.Notes.ToDictionary(n => n.Note, n => (n.GuitarNote.GuitarString, n.GuitarNote.GuitarFret));
            Assert.Equal((5, 1), guitar[65]);
            Assert.Equal((4, 5), guitar[64]);
            Assert.Equal((3, 5), guitar[60]);
            Assert.Equal((3, 17), (chord.Notes[0].BassNote.GuitarString, chord.Notes[0].BassNote.GuitarFret));
            Assert.Equal(-1, new MusicNotationSong(Midi(0, Note(1, 0, 1, 30, 480))).GetNotation(1, 0, 0, false).Chords[0].Notes[0].GuitarNote.GuitarString);
        }

        [Fact]
        public void CsvLyricsShareTheMeasureAndComeBeforeMidiLyrics()
        {
            // All MIDI lyrics are on track 1, so the song is not multi-track. Displacement is the
            // tick within the measure over the measure length minus one, so "lo" at 480 of a
            // 1440-tick bar gives 480 / 1439.
            var notation = new MusicNotationSong(TestSong());
            Assert.False(notation.HasMultiTrackLyrics);
            Assert.Equal(new[] { ("Hel-", 0f), ("lo", 1440 / 3f / 1439) }, notation.GetLyrics(-1, 1, 0).Select(l => (l.Text, l.Displacement)));

            // CSV lyrics replace the MIDI ones of their measure and split it into equal slots, one
            // per entry. An empty entry keeps its slot, so four entries put a, b, c at 0, 0.5,
            // 0.75. An empty list hides bar 2's "world", and a measure past the end gives an empty
            // result.
            notation.SetCsvLyrics(new List<List<string>> { new List<string> { "a", "", "b", "c" }, new List<string>() });
            Assert.Equal(new[] { ("a", 0f), ("b", 0.5f), ("c", 0.75f) }, notation.GetLyrics(-1, 1, 0).Select(l => (l.Text, l.Displacement)));
            Assert.Empty(notation.GetLyrics(-1, 1, 1));
            Assert.Empty(notation.GetLyrics(-1, 1, 5));
        }

        [Fact]
        public void LyricsOnTwoTracksAreMultiTrackAndFollowTheTrackOfTheChannelsNotes()
        {
            // Lyrics on tracks 1 and 2 make the song multi-track. Channel 1 has one note, on track
            // 1. Channel 2 has one note on track 1 and two on track 2, so its track is 2. Asking
            // for track 2 returns "two", while -1 returns "one".
            var lyrics = new (int, MidiEvent)[] { (1, new TextEvent("one", MetaEventType.Lyric, 0)), (2, new TextEvent("two", MetaEventType.Lyric, 0)) };
            var notation = new MusicNotationSong(Midi(0, lyrics, Note(1, 0, 1, 60, 480), Note(1, 480, 2, 62, 480), Note(2, 960, 2, 64, 480), Note(2, 1440, 2, 65, 480)));
            Assert.True(notation.HasMultiTrackLyrics);
            Assert.Equal((1, 2), (notation.GetTrackWithMostEventsFromChannel(1), notation.GetTrackWithMostEventsFromChannel(2)));
            Assert.Equal("two", notation.GetLyrics(notation.GetTrackWithMostEventsFromChannel(2), 2, 0).Single().Text);
            Assert.Equal("one", notation.GetLyrics(-1, 2, 0).Single().Text);
        }
    }
}

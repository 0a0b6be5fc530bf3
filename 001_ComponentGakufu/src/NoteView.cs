/*
 * Builds the drawable view of one note, rest or chord at a tick. The constructor reads the
 * MusicXML note for type, rest, grace, cue, dots, voice and stem, creates the first notehead, and
 * registers the note with the tuplet, beam and tremolo renderers; AddNoteToChord adds further
 * noteheads. Each notehead is placed on a staff line from its rest type, tab string or clef-mapped
 * pitch, and queues its accidental, dot and articulation requests. Once the measure is loaded,
 * UpdateAfterMeasureLoaded must run to sort the noteheads, resolve tab string clashes, build the
 * stem, shift colliding noteheads, flag clusters, and place dots and articulations. Smaller y
 * values are higher on the page.
 */
using Component_MusicXml;
using Component_Vector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Component_Gakufu
{
    /// <summary>
    /// A VectorGroup whose Items hold every notehead, accidental, dot and articulation it creates;
    /// the noteheads, accidentals and dots lists keep the same views for layout. TopWithoutStem,
    /// BottomWithoutStem and the line properties index the noteheads list directly, so they give
    /// vertical extremes only after SortNoteheads has run.
    /// </summary>
    public class NoteView : VectorGroup
    {
        /// <summary>
        /// One entry per tab string, used by FixTab: the noteheads currently on that string, the
        /// string number minus one, and the string's open note number.
        /// </summary>
        private struct FixTabHelper
        {
            public List<NoteheadView> Noteheads;
            public int StringIndex;
            public int Tuning;
        }

        /// <summary>
        /// A dot queued by RequestCreateAugmentationDot and resolved in CreateDots, where rest and
        /// flagCount decide whether a rest's dot is raised.
        /// </summary>
        private struct DotRequest
        {
            public Note note;
            public NoteheadView notehead;
            public bool rest;
            public int flagCount;
        }

        /// <summary>
        /// Four entries, the same count as the 1 to 4 range the constructor clamps Voice to.
        /// </summary>
        public static Color[] VoiceColors = new Color[]
        {
            UnityEngine.Color.blue,
            UnityEngine.Color.green,
            UnityEngine.Color.yellow,
            UnityEngine.Color.magenta,
        };

        /// <summary>
        /// Holds the note's default-x position as copied by InitializeNoteViewGuitar.
        /// </summary>
        public float? DefaultX;
        public readonly List<AccidentalView> accidentals = new List<AccidentalView>();
        public readonly bool IsCue;

        public readonly bool IsGrace;

        public readonly bool IsSlashedGrace;

        public readonly MeasureColumnView Column;

        public MeasureView MeasureView { get; private set; }

        public MusicFont MusicFont { get; private set; }

        public Note Note;

        public bool ParenthesesRequest;

        public int Tick { get; private set; }

        public readonly int Voice;

        /// <summary>
        /// The note type's advance, dotted or not, times ScaleModifier, so a grace note takes two
        /// thirds of a plain note's advance.
        /// </summary>
        public float Advance { get; private set; }

        /// <summary>
        /// Read by FixStem to drop the flag of a requested stem and to skip a grace slash, and by
        /// HasFlag; it must be set before UpdateAfterMeasureLoaded to affect the stem.
        /// </summary>
        public bool Beamed { get; set; }

        public StemView Stem { get; private set; }

        public List<NoteheadView> Noteheads => noteheads;

        /// <summary>
        /// Filled by the tremolos renderer in the constructor; CalculateDefaultStemEnd lengthens
        /// the default stem when this or Flags exceeds 2.
        /// </summary>
        public int TremoloCount;

        public readonly NoteheadView FirstNotehead;

        public bool IsRest { get; private set; }

        public bool IsUnpitched { get; set; }

        /// <summary>
        /// With no stem, falls back to CalculateDefaultStemEnd, which uses Direction and the
        /// current notehead order.
        /// </summary>
        public UnityEngine.Vector2 StemEnd => Stem != null ? Stem.End : CalculateDefaultStemEnd();

        public MeasureColumnStaffView StaffView;

        public int Part { get; private set; }

        public float MinPadding { get; set; }

        /// <summary>
        /// Set by DetectClusters when any two vertically adjacent noteheads are closer than three
        /// quarters of a space height.
        /// </summary>
        public bool HasClusters;

        public StaffData Staff => FirstNotehead.Staff;

        /// <summary>
        /// Relies on sorted noteheads so the last entry is the highest; before SortNoteheads it is
        /// just the last notehead added.
        /// </summary>
        public float TopWithoutStem => noteheads[noteheads.Count - 1].Top;

        public float TopWithStem
        {
            get
            {
                // Only an upward stem (Direction 1) extends the top, since its end is then the
                // highest point.
                if (Stem != null && Stem.Direction == 1)
                {
                    return Stem.EndY;
                }
                return TopWithoutStem;
            }
        }

        /// <summary>
        /// Index 0 is the lowest notehead once sorted.
        /// </summary>
        public float BottomWithoutStem => noteheads[0].Bottom;

        public float BottomWithStem
        {
            get
            {
                // Mirror of TopWithStem: a downward stem's end is the lowest point.
                if (Stem != null && Stem.Direction == -1)
                {
                    return Stem.EndY;
                }
                return BottomWithoutStem;
            }
        }

        /// <summary>
        /// Before FixStem builds a stem this returns defaultDirection, which is -1 (down) until
        /// CalculateDefaultDirection runs.
        /// </summary>
        public int Direction => Stem == null ? defaultDirection : Stem.Direction;

        public float TopNoteLine => noteheads[noteheads.Count - 1].Line;

        public float BottomNoteLine => noteheads[0].Line;

        public float NoteheadWidth => noteheads[0].Size.x;

        public bool IsTab { get; set; }

        public UnityEngine.Vector2 GlobalPosition => Position + (UnityEngine.Vector2)Column.Position;

        public int GlobalStaffIndex => FirstNotehead.StaffIndex;

        public NoteTypeValue NoteType { get; private set; }

        public int Dots { get; private set; }

        public int Flags { get; private set; }

        /// <summary>
        /// Grace takes precedence over cue, so a grace cue note scales by two thirds, not 0.7.
        /// </summary>
        public float ScaleModifier
        {
            get
            {
                if (IsGrace)
                {
                    return 0.666666687f;
                }

                if (IsCue)
                {
                    return 0.7f;
                }

                return 1.0f;
            }
        }

        /// <summary>
        /// True only for a stemmed, unbeamed note whose type has at least one flag.
        /// </summary>
        public bool HasFlag => Stem != null && Flags >= 1 && !Beamed;

        /// <summary>
        /// IsGrace and IsCue are set before Advance because ScaleModifier reads them, and
        /// FirstNotehead is created before any stem because StemView takes it.
        /// </summary>
        public NoteView(MeasureView measureView, MeasureColumnView column, MusicFont musicFont, Note note, int tick, int part)
        {
            MeasureView = measureView;
            Column = column;
            MusicFont = musicFont;
            Note = note;
            Tick = tick;
            Part = part;
            // A missing type defaults to quarter; rests may override it below.
            NoteType = note.Type != null ? note.Type.Value : NoteTypeValue.quarter;

            if (note.Rest != null)
            {
                IsRest = true;

                // A whole-measure rest, or a rest without a type, is drawn as a whole rest
                // whatever its duration.
                if (note.Rest.Measure != null && note.Rest.Measure == YesNo.Yes)
                {
                    NoteType = NoteTypeValue.whole;
                }
                else if (note.Type == null)
                {
                    NoteType = NoteTypeValue.whole;
                } 
            }

            IsGrace = note.Grace != null;
            IsSlashedGrace = note.Grace != null && note.Grace.Slash != null && note.Grace.Slash == YesNo.Yes;
            IsUnpitched = note.Unpitched != null;
            IsCue = note.Cue;
            // Counts the dots of this note only; chord notes added later keep their own dots
            // through dot requests.
            Dots = note.Dots != null ? note.Dots.Length : 0;
            Flags = NoteType.GetFlagCount();
            Advance = NoteType.GetAdvance(Dots > 0) * ScaleModifier;

            // TryParse writes 0 on failure, so a missing or unreadable voice becomes 1; the clamp
            // then maps, for example, "0" to 1 and "7" to 4.
            if (Note.Voice == null || !Int32.TryParse(Note.Voice, out Voice))
            {
                Voice = 1;
            }

            Voice = Mathf.Clamp(Voice, 1, 4);
            // CreateNotehead may set IsTab through GetGuitarStringFret, so whether this is a tab
            // note is known only after this call.
            FirstNotehead = CreateNotehead(note);

            // An explicit up stem gets direction 1 and any other value except none gets -1, built
            // at once around the first notehead.
            if (note.Stem != null && note.Stem.Value != StemValue.none)
            {
                int direction = (note.Stem.Value == StemValue.up) ? 1 : -1;
                Stem = new StemView(this, FirstNotehead, direction, Flags);
            }
            else if (note.Stem == null &&
                !IsRest &&
                NoteType.HasStem())
            {
                // With no stem element, a non-rest note whose type has a stem only records a
                // request; FixStem builds the stem later, so its direction can account for every
                // chord notehead.
                stemRequest = FirstNotehead;
            }

            MeasureView.ScoreView.TupletsRenderer.Add(note, FirstNotehead);
            MeasureView.ScoreView.BeamsRenderer.Add(note, this);
            // TremoloCount is filled here, before CalculateDefaultStemEnd reads it.
            MeasureView.ScoreView.TremolosRenderer.Add(this, out TremoloCount);

            InitializeNoteViewGuitar(note);
        }

        /// <summary>
        /// Picks a new string and fret for a tab note whose transposed fret fell below zero. It
        /// chooses the string whose open note is the highest one not above the sounding note, so
        /// the fret is the smallest non-negative distance. String numbers count down from
        /// tunings.Length as the tuning index rises. Example: open notes 40, 45, 50, 55, 59, 64 and
        /// a note of 52 give distances 12, 7, 2 and then negatives, so index 2 wins: string 4, fret
        /// 2. With no tunings, or a note below every open string, invalidNote is set and string 1,
        /// fret 0 are returned.
        /// </summary>
        private void FixNegativeFrets(Note note, int extraTranspose, ref int guitarString, ref int guitarFret, out bool invalidNote)
        {
            invalidNote = false;
            var staff = MeasureView.Staves.GetIndex(Part, note.StaffOrDefault());
            var tunings = MeasureView.ScoreView.ScoreData.Tunings.GetTunings(staff);

            if (tunings == null || tunings.Length == 0)
            {
                invalidNote = true;
                guitarFret = 0;
                guitarString = 1;
                return;
            }

            // An x notehead keeps the string and fret passed in and stays valid.
            if (note.Notehead?.Value == NoteheadValue.x)
            {
                return;
            }

            // The pitch is rebuilt from the written note plus both transposes, not from the
            // negative fret.
            var noteNumber = note.Pitch.ToNoteNumber() + extraTranspose + MeasureView.ScoreView.Transpose;
            guitarString = -1;
            guitarFret = 0;
            int closestDistance = Int32.MaxValue;

            for (int i = 0; i < tunings.Length; i++)
            {
                var tuning = tunings[i].ToNoteNumber();
                var distance = noteNumber - tuning;

                if (distance >= 0 && distance < closestDistance)
                {
                    closestDistance = distance;
                    guitarFret = distance;
                    guitarString = tunings.Length - i;
                }
            }

            if (guitarString == -1)
            {
                invalidNote = true;
                guitarString = 1;
                guitarFret = 0;
            }
        }


        /// <summary>
        /// Spreads chord notes that share a tab string onto lower strings. Strings are visited from
        /// highest to lowest open note. On each, noteheads are sorted by fret, and all but the
        /// highest fret move to the next lower string, with the fret raised by the tuning
        /// difference. Example: frets 0 and 5 on a string tuned 64, next string tuned 59: the fret
        /// 0 note moves to that string at fret 5. The lowest string cannot pass notes on, so its
        /// extra lower-fret noteheads only hide their fret.
        /// </summary>
        private void FixTab(List<NoteheadView> noteheads)
        {
            if (!IsTab)
            {
                return;
            }

            var staff = MeasureView.Staves.GetIndex(Part, Note.StaffOrDefault());
            var tunings = MeasureView.ScoreView.ScoreData.Tunings.GetTunings(staff);

            if (tunings == null || tunings.Length == 0)
            {
                return;
            }

            var array = new FixTabHelper[tunings.Length];

            for (int i = 0; i < tunings.Length; i++)
            {
                array[i].Noteheads = new List<NoteheadView>();
                array[i].StringIndex = i;
                // Entry i stands for string number i + 1, reading the tunings array back to front
                // to match the numbering in FixNegativeFrets.
                array[i].Tuning = tunings[tunings.Length - i - 1].ToNoteNumber();
            }

            foreach (var notehead in noteheads)
            {
                // Strings outside the tuning range and invalid notes stay out of the
                // redistribution.
                int index = notehead.GuitarString - 1;
                if (index < 0 || index >= array.Length)
                {
                    continue;
                }

                if (notehead.InvalidNote)
                {
                    continue;
                }

                array[index].Noteheads.Add(notehead);
            }

            // Each StringIndex stays with its entry, so after sorting the array is ordered by
            // pitch while StringIndex still names the string.
            Array.Sort(array, (a, b) => { return b.Tuning.CompareTo(a.Tuning); });

            var changedNoteheads = new HashSet<NoteheadView>();
            for (int i = 0; i < array.Length; i++)
            {
                // data is a struct copy, but its Noteheads list is the same object as array[i]'s,
                // so changes through it persist.
                var data = array[i];
                // Noteheads moved here on the previous step were appended, so the list is
                // re-sorted before choosing which one stays.
                data.Noteheads.Sort(((a, b) => { return a.GuitarFret.CompareTo(b.GuitarFret); }));

                if (i == array.Length - 1)
                {
                    while (data.Noteheads.Count > 1)
                    {
                        var notehead = data.Noteheads[0];
                        notehead.HideFret();
                        data.Noteheads.RemoveAt(0);
                    }
                }
                else
                {
                    while (data.Noteheads.Count > 1)
                    {
                        var notehead = data.Noteheads[0];
                        int first = data.Tuning;
                        int second = array[i + 1].Tuning;

                        notehead.GuitarFret += first - second;
                        notehead.GuitarString = array[i + 1].StringIndex + 1;
                        data.Noteheads.Remove(notehead);
                        array[i + 1].Noteheads.Add(notehead);
                        changedNoteheads.Add(notehead);
                    }
                }
            }

            // Only moved noteheads have their fret position redrawn, using the number of strings.
            foreach (var notehead in changedNoteheads)
            {
                notehead.UpdateFretPosition(tunings.Length);
            }

            // Invalid notes never took part in the redistribution and have their fret hidden here.
            foreach (var notehead in noteheads)
            {
                if (notehead.InvalidNote)
                {
                    notehead.HideFret();
                }
            }
        }

        /// <summary>
        /// Copies the note's default-x position into DefaultX; nothing else is set.
        /// </summary>
        private void InitializeNoteViewGuitar(Note note)
        {
            DefaultX = note.Position.DefaultX;
        }

        /// <summary>
        /// Adds another chord note as a notehead, unsorted; it must come before
        /// UpdateAfterMeasureLoaded to take part in stem, collision and dot layout.
        /// </summary>
        public void AddNoteToChord(Note note)
        {
            CreateNotehead(note);
        }

        /// <summary>
        /// Passes the note and this view to the lyrics and ornaments renderers.
        /// </summary>
        public void AfterStaffViewAssign()
        {
            MeasureView.ScoreView.LyricsRenderer.AddIfNeeded(MusicFont, Note, this);
            MeasureView.ScoreView.OrnamentsRenderer.AddIfNeeded(Note, this);
        }

        public void ChangeColor(Color32? color)
        {
            foreach (var notehead in Noteheads)
            {
                notehead.ChangeColor(color);
            }
        }

        /// <summary>
        /// Gives a stemless note an invisible, flagless stem, so Direction, StemEnd and the
        /// with-stem extents follow the given direction; a note that already has a stem is left
        /// alone.
        /// </summary>
        public void CreateFakeStem(int direction)
        {
            if (Stem == null)
            {
                Stem = new StemView(this, FirstNotehead, direction, 0);
                Stem.line.Visible = false;
                Stem.CalculateDefaultLength(noteheads);
            }
        }

        /// <summary>
        /// Removes the accidental from both the accidentals list and Items, so neither keeps it.
        /// </summary>
        public void RemoveAccidental(AccidentalView accidental)
        {
            accidentals.Remove(accidental);
            Items.Remove(accidental);
        }

        /// <summary>
        /// Only Items loses the dots; the dots list keeps its entries.
        /// </summary>
        public void RemoveDots()
        {
            if (dots.Count == 0)
            {
                return;
            }

            foreach (var dot in dots)
            {
                Items.Remove(dot);
            }
        }

        /// <summary>
        /// Sorting comes first because every later step reads noteheads by vertical position.
        /// FixTab can reassign strings before the stem is built. FixStem sets the direction that
        /// collision shifting uses and the stem start that tab dots use. Fake articulation requests
        /// must be added before CreateArticulations, which places marks against the finished stem.
        /// </summary>
        public void UpdateAfterMeasureLoaded()
        {
            SortNoteheads();
            FixTab(noteheads);
            FixStem();
            FixNoteheadCollisions();
            DetectClusters();
            CreateDots();
            FakeArticulationRequests(FirstNotehead.Note);
            CreateArticulations();
        }

        /// <summary>
        /// Created lazily by the request methods; null means no articulation was requested.
        /// </summary>
        private List<Articulations> articulationRequests;
        /// <summary>
        /// Filled once per dotted notehead as it is created, and consumed by CreateDots.
        /// </summary>
        private readonly List<DotRequest> dotRequests = new List<DotRequest>();
        private readonly List<AugmentationDotView> dots = new List<AugmentationDotView>();
        /// <summary>
        /// Insertion order until SortNoteheads; after that, index 0 is the lowest notehead and the
        /// last is the highest.
        /// </summary>
        private readonly List<NoteheadView> noteheads = new List<NoteheadView>();
        /// <summary>
        /// -1 is down; recomputed by CalculateDefaultDirection inside FixStem.
        /// </summary>
        private int defaultDirection = -1;
        /// <summary>
        /// Notehead a deferred stem should start from; FixStem consumes it and resets it to null.
        /// </summary>
        public NoteheadView stemRequest;
        private void SortNoteheads()
        {
            // Descending y puts the lowest notehead first, since smaller y is higher.
            noteheads.Sort((a, b) => { return a.Position.y.CompareTo(b.Position.y) * -1; });
        }

        private void CalculateDefaultDirection()
        {
            float maxDistance = Single.NegativeInfinity;
            float maxLine = 3f;

            foreach (var notehead in noteheads)
            {
                float line = notehead.Line;
                float distance = Mathf.Abs(line - 3f);

                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    maxLine = line;
                }
            }

            defaultDirection = maxLine >= 2.9f ? -1 : 1;
        }

        private UnityEngine.Vector2 CalculateDefaultStemEnd()
        {
            // x is half the first notehead's width; y is measured from the highest notehead for an
            // up stem or the lowest for a down stem.
            float x = FirstNotehead.Size.x * 0.5f;
            int direction = Direction;
            var endNotehead = direction == 1 ? noteheads[noteheads.Count - 1] : noteheads[0];
            float lineEnd = 3.5f;
            // The default length is 3.5 spaces plus half a space for each flag or tremolo stroke
            // beyond two; for example, four flags give 3.5 + 2 × 0.5 = 4.5 spaces.
            int heights = Mathf.Max(TremoloCount, Flags);

            if (heights > 2)
            {
                lineEnd += (heights - 2) * 0.5f;
            }

            float y = Direction == 1 ? endNotehead.Position.y - (lineEnd * MusicFont.SpaceHeight) : endNotehead.Position.y + (lineEnd * MusicFont.SpaceHeight);
            return new UnityEngine.Vector2(x, y);
        }

        /// <summary>
        /// Skips tab notes and notes without an accidental element. A transposed notehead builds
        /// its accidental from the transposed pitch's alter, without the parentheses setting;
        /// otherwise the written accidental and its parentheses flag are used. Only y is set,
        /// copied from the notehead.
        /// </summary>
        private void CreateAccidental(Note note, NoteheadView notehead)
        {
            if (notehead.NoteView.IsTab)
            {
                return;
            }

            if (note.Accidental == null)
            {
                return;
            }

            AccidentalView accidental;

            if (notehead.TransposedPitch != null)
            {
                accidental = new AccidentalView(MusicFont, notehead.TransposedPitch.Alter, notehead.NoteView.ScaleModifier);
            }
            else
            {
                accidental = new AccidentalView(MusicFont, note.Accidental.Value, note.Accidental.Parentheses != null && note.Accidental.Parentheses == YesNo.Yes, notehead.NoteView.ScaleModifier);
            }

            accidental.Position.y = notehead.Position.y;
            accidental.Notehead = notehead;

            Items.Add(accidental);
            accidentals.Add(accidental);
        }

        /// <summary>
        /// Turns queued articulation elements into views in three groups: breath marks and caesuras
        /// go ahead of the note, and the rest go above or below. By default a mark sits opposite
        /// the stem, so a stem-up note gets marks below. An explicit placement overrides that, and
        /// ArticulationView.Create may change the side again through direction2.
        /// </summary>
        private void CreateArticulations()
        {
            if (articulationRequests == null || articulationRequests.Count == 0)
            {
                return;
            }

            int direction = Direction;
            // Voices 2 and 4 without a stem flip the direction, so their marks land on the side
            // the default stem points to; for example, a default of -1 sends them below.
            bool keepVoiceDirection = Voice == 2 || Voice == 4;

            if (keepVoiceDirection && Stem == null)
            {
                direction = -direction;
            }

            var aheadArticulations = new List<ArticulationView>();
            var aboveArticulations = new List<ArticulationView>();
            var belowArticulations = new List<ArticulationView>();

            foreach (var articulationNode in articulationRequests)
            {
                // An element is used only if it is an EmptyPlacement, named by its element name,
                // or a PlacementText, named by its text; anything else is skipped.
                foreach (object element in (object[])articulationNode.Values)
                {
                    string name = null;
                    AboveBelow? placement = null;

                    if (element is EmptyPlacement empty)
                    {
                        name = empty.ElementName;
                        placement = empty.Placement;
                    }

                    if (element is PlacementText text)
                    {
                        name = text.Value;
                        placement = text.Placement;
                    }

                    if (name == null)
                    {
                        continue;
                    }

                    int direction2 = -direction;

                    if (placement != null)
                    {
                        direction2 = placement == AboveBelow.above ? 1 : -1;
                    }

                    var articulations = ArticulationView.Create(MusicFont, name, ref direction2, ScaleModifier, keepVoiceDirection);

                    if (articulations == null)
                    {
                        continue;
                    }

                    foreach (var articulation in articulations)
                    {
                        // Breath marks and caesuras are matched by name and go ahead whatever side
                        // direction2 ends up on.
                        if (name == "breath-mark" || name == "caesura")
                        {
                            aheadArticulations.Add(articulation);
                        }
                        else
                        {
                            if (direction2 == 1)
                            {
                                aboveArticulations.Add(articulation);
                            }
                            else
                            {
                                belowArticulations.Add(articulation);
                            }
                        }

                        Items.Add(articulation);
                    }
                }
            }

            // Each side is stacked outward from the note; the ahead group is placed on its own.
            PositionArticulations(1, aboveArticulations);
            PositionArticulations(-1, belowArticulations);
            PositionArticulationsAhead(aheadArticulations);
        }

        private void CreateDots()
        {
            HashSet<int> takenDots = new HashSet<int>();

            dotRequests.Sort((a, b) => { return a.notehead.Position.y.CompareTo(b.notehead.Position.y); });

            foreach (var request in dotRequests)
            {
                int dotCount = request.note.Dots.Length;

                if (dotCount <= 0)
                {
                    continue;
                }

                var scale = request.notehead.NoteView.ScaleModifier;
                var line = request.notehead.Line;
                float restOffset = 0;

                // Rests with three or more flags count one line higher and have their dot raised
                // by a whole space.
                if (request.rest && request.flagCount >= 3)
                {
                    line += 1;
                    restOffset = -MusicFont.SpaceHeight;
                }

                var dotLine = (int)((line - 1) * 2);
                var isSpace = dotLine % 2 == 0;
                float y = 0;

                if (isSpace)
                {
                    dotLine++;

                    if (takenDots.Contains(dotLine))
                    {
                        dotLine -= 2;

                        if (takenDots.Contains(dotLine))
                        {
                            continue;
                        }

                        y = MusicFont.SpaceHeight * 0.5f;
                    }
                    else
                    {
                        y = -MusicFont.SpaceHeight * 0.5f;
                    }
                }
                else if (takenDots.Contains(dotLine))
                {
                    continue;
                }

                takenDots.Add(dotLine);
                var dotView = new AugmentationDotView(MusicFont, dotCount, scale);
                dotView.Position = request.notehead.Position;
                dotView.Position.y += y + restOffset;
                Items.Add(dotView);

                dots.Add(dotView);

                // A tab note shows only the first dot that found a slot.
                if (IsTab)
                {
                    break;
                }
            }

            // Non-tab dots sit right of the rightmost notehead edge, 0.45 space heights further
            // out, scaled by the dot's scale.
            float right = 0;

            foreach (var notehead in noteheads)
            {
                if (notehead.Right > right)
                {
                    right = notehead.Right;
                }
            }

            float x = MusicFont.SpaceHeight * 0.45f;

            foreach (var dot in dots)
            {
                // Tab dots sit beside the stem start; a tab note without a stem keeps its dot beside
                // the notehead.
                dot.Position.x = IsTab && Stem != null ? Stem.line.Start.x + x : right + x * dot.Scale;
                dot.Position.y = IsTab && Stem != null ? Stem.line.Start.y - x * Direction : dot.Position.y;
            }
        }

        /// <summary>
        /// Builds one notehead for a chord note, adds it to Items and noteheads, and sets its staff
        /// line and y. transpose combines the score transpose with 12 times the current octave
        /// shift for this staff and voice; the measure's GetTranspose value goes separately to the
        /// tab fret lookup. The accidental, dot and articulation requests and the tie, slur,
        /// arpeggio, ornament, slide and bend renderers follow, after y is set.
        /// </summary>
        private NoteheadView CreateNotehead(Note note)
        {
            var transpose = MeasureView.ScoreView.Transpose;
            var staff = MeasureView.Staves.GetIndex(Part, note.StaffOrDefault());
            var staffData = MeasureView.Staves[staff];
            var numLines = staffData.Lines;
            transpose += MeasureView.ScoreView.OctaveShiftsRenderer.GetCurrentShift(staff, Voice) * 12;

            var transposeKeySignature = MeasureView.GetTranspose(staff);

            // Runs before the notehead is built because it may set IsTab, which selects the tab or
            // the normal NoteheadView constructor.
            GetGuitarStringFret(note, transpose, transposeKeySignature, staffData, out int guitarString, out int guitarFret, out bool invalidNote);

            var notehead = IsTab ?
                new NoteheadView(MusicFont, this, note, staff, guitarString, guitarFret, note.Notehead) :
                new NoteheadView(MusicFont, this, note, staff, NoteType, IsRest, note.Notehead, ScaleModifier);

            notehead.InvalidNote = invalidNote;
            Items.Add(notehead);
            noteheads.Add(notehead);

            var clef = MeasureView.GetClef(notehead.StaffIndex, Tick);
            float line = 3f;

            if (IsRest)
            {
                if (numLines == 1)
                {
                    if (NoteType == NoteTypeValue.longa)
                    {
                        line = 3;
                    }
                    else if (NoteType == NoteTypeValue.whole || NoteType == NoteTypeValue.maxima || NoteType == NoteTypeValue.breve)
                    {
                        line = 1;
                    }
                    else
                    {
                        line = 2;
                    }
                }
                else if (numLines == 2)
                {
                    if (NoteType == NoteTypeValue.whole || NoteType == NoteTypeValue.maxima)
                    { 
                        line = 1; 
                    }
                    else
                    {
                        line = 1.5f;
                    }
                }
                else if (numLines == 3 || numLines == 4)
                {
                    line = 2;
                }
                else
                {
                    line = 3f;
                }

                if (NoteType == NoteTypeValue.whole && numLines != 1)
                {
                    line += 1;
                }  
            }
            else if (IsTab)
            { 
                line = staffData.Lines - guitarString + 1;
            }
            else if (note.Pitch != null)
            {
                var pitch = note.Pitch;
                bool isPercussive = note.IsPercussive();
                int fifths = MeasureView.GetFifths(notehead.StaffIndex);

                // Percussion pitches are never transposed; a transposed pitch is stored on the
                // notehead so CreateAccidental and the pitch text use it.
                if (transpose != 0 && !isPercussive)
                {
                    pitch = note.Pitch.Transpose(transpose, fifths);
                    notehead.TransposedPitch = pitch;
                }
                line = pitch.ToLine(clef);

                var mode = MeasureView.ScoreView.Mode;

                // Outside normal mode, non-percussion notes get a name drawn in the notehead. In
                // Western mode it is the step letter plus a sign for alter 1, -1, 2 or -2, and
                // other alters show the letter alone. In Indian mode the name comes from
                // IndianHelper.
                if (!isPercussive && mode != ScoreViewMode.Normal)
                {
                    string text = null;

                    if (mode == ScoreViewMode.Western)
                    {
                        text = pitch.Step.ToString();

                        if (pitch.Alter == 1)
                        {
                            text += "♯";
                        }
                        else if (pitch.Alter == -1)
                        {
                            text += "♭";
                        }
                        else if (pitch.Alter == 2)
                        {
                            text += "Ψ";
                        }
                        else if (pitch.Alter == -2)
                        {
                            text += "Π";
                        }
                    }
                    else if (mode == ScoreViewMode.Indian)
                    { 
                        text = IndianHelper.GetNoteName(pitch.ToNoteNumber(), fifths, transpose);
                    }

                    if (text != null)
                    {
                        notehead.AddNoteheadText(MusicFont, text);
                    }
                }
            }
            else if (note.Unpitched != null)
            {
                line = note.Unpitched.ToLine(clef);
            }

            // y is derived from the line through the notehead's staff and must be set before
            // CreateAccidental, which copies it.
            notehead.Line = line;
            notehead.Position.y = notehead.Staff.LineToY(line);

            CreateAccidental(note, notehead);
            RequestCreateAugmentationDot(note, notehead, IsRest, Flags);
            RequestCreateArticulationsIfNeeded(note);

            MeasureView.ScoreView.TiesRenderer.AddIfNeeded(notehead);
            MeasureView.ScoreView.SlursRenderer.AddIfNeeded(notehead);
            MeasureView.CreateArpeggiateIfNeeded(notehead);
            MeasureView.ScoreView.CreateOrnamentIfNeeded(notehead);
            MeasureView.ScoreView.SlidesRenderer.AddIfNeeded(notehead);
            MeasureView.ScoreView.BendRenderer.AddIfNeeded(notehead);
            return notehead;
        }

        /// <summary>
        /// Marks both noteheads of each vertically adjacent pair closer than 0.75 space heights as
        /// clusters, and sets HasClusters if any pair is. It relies on sorted order; with a space
        /// height of 20, gaps under 15 count.
        /// </summary>
        private void DetectClusters()
        {
            if (noteheads.Count <= 1)
            {
                return;
            }

            float minSeparation = MusicFont.SpaceHeight * 0.75f;

            for (int i = 0; i < noteheads.Count - 1; i++)
            {
                var first = noteheads[i];
                var second = noteheads[i + 1];
                float separation = Mathf.Abs(first.Position.y - second.Position.y);
                bool isCluster = separation < minSeparation;
                HasClusters |= isCluster;
                first.IsCluster |= isCluster;
                second.IsCluster |= isCluster;
            }
        }

        /// <summary>
        /// Turns some technical marks and fermatas of the given note into articulation requests
        /// named for ArticulationView.Create. open-string becomes open and stopped becomes closed;
        /// snap-pizzicato, up-bow and down-bow keep their names. Each fermata shape maps to a
        /// fermata name, with other shapes treated as normal. Tab notes get none. The requests
        /// carry no placement, and UpdateAfterMeasureLoaded passes only the first notehead's note.
        /// </summary>
        private void FakeArticulationRequests(Note note)
        {
            if (IsTab)
            {
                return;
            }

            foreach (var notation in note.Notations)
            {
                object[] elements = notation.Values;

                foreach (var element in elements)
                {
                    if (element is Technical technical)
                    {
                        var current = (object[])technical.Values;

                        foreach (var tech in current)
                        {
                            if (!(tech is EmptyPlacement emptyPlacement))
                            {
                                continue;
                            }

                            string type = null;

                            switch (emptyPlacement.ElementName)
                            {
                                case "open-string":
                                {
                                    type = "open";
                                    break;
                                }
                                case "stopped":
                                {
                                    type = "closed";
                                    break;
                                }
                                case "snap-pizzicato":
                                case "up-bow":
                                case "down-bow":
                                {
                                    type = emptyPlacement.ElementName;
                                    break;
                                }
                            }

                            if (type == null)
                            {
                                continue;
                            }

                            var articulation = new Articulations(new PlacementText(type));

                            if (articulationRequests == null)
                            {
                                articulationRequests = new List<Articulations>();
                            }

                            articulationRequests.Add(articulation);
                        }
                    }

                    if (element is Fermata fermata)
                    {
                        Articulations articulation = null;

                        switch (fermata.Value)
                        {
                            case FermataShape.normal:
                            {
                                articulation = new Articulations(new PlacementText("fermata-normal"));
                                break;
                            }
                            case FermataShape.angled:
                            {
                                articulation = new Articulations(new PlacementText("fermata-angled"));
                                break;
                            }
                            case FermataShape.square:
                            {
                                articulation = new Articulations(new PlacementText("fermata-square"));
                                break;
                            }
                            default:
                            {
                                articulation = new Articulations(new PlacementText("fermata-normal"));
                                break;
                            }
                        }

                        if (articulationRequests == null)
                        {
                            articulationRequests = new List<Articulations>();
                        }

                        articulationRequests.Add(articulation);
                    }
                }
            }
        }

        /// <summary>
        /// Runs only for up stems: each notehead after the first moves right by the first one's
        /// width minus its own. Example: widths 30 and 24 move the second notehead 6 units right;
        /// equal widths leave it in place.
        /// </summary>
        private void FixMixedNoteheadOffsets()
        {
            if (Direction != 1)
            {
                return;
            }

            float max = noteheads[0].Size.x;

            for (int i = 1; i < noteheads.Count; i++)
            {
                float current = noteheads[i].Size.x;
                noteheads[i].Position.x += max - current;
            }
        }

        private void FixNoteheadCollisions()
        {
            if (IsTab)
            {
                return;
            }

            if (noteheads.Count <= 1)
            {
                return;
            }

            float minSeparation = MusicFont.SpaceHeight * 0.75f;
            // A zero direction is treated as up.
            int direction = (Direction == 0) ? 1 : Direction;

            if (direction == -1)
            {
                int mod = 0; 

                for (int i = noteheads.Count - 2; i >= 0; i--)
                {
                    mod = (Mathf.Abs(noteheads[i].Position.y - noteheads[i + 1].Position.y) <= minSeparation) ? (1 - mod) : 0;
                    noteheads[i].Position.x += mod * direction * (noteheads[i].Size.x - 4);
                }
            }
            else if (direction == 1)
            {
                int mod = 0;

                for (int i = 1; i < noteheads.Count; i++)
                {
                    mod = Mathf.Abs(noteheads[i].Position.y - noteheads[i - 1].Position.y) <= minSeparation ? (1 - mod) : 0;
                    noteheads[i].Position.x += mod * direction * (noteheads[i].Size.x - 4);
                }
            }

            FixMixedNoteheadOffsets();
        }

        /// <summary>
        /// Computes defaultDirection from the sorted noteheads, then builds any requested stem in
        /// that direction. Beamed is read at this point: a beamed note loses the new stem's flag,
        /// and a slashed grace note gets its slash only when unbeamed. Every stem, explicit or
        /// requested, gets its default length from all noteheads.
        /// </summary>
        private void FixStem()
        {
            CalculateDefaultDirection();

            if (stemRequest != null)
            {
                Stem = new StemView(this, stemRequest, defaultDirection, Flags);

                if (Beamed)
                {
                    Stem.RemoveFlag();
                }

                stemRequest = null;
            }

            if (Stem != null)
            {
                Stem.CalculateDefaultLength(noteheads);
            }

            if (IsSlashedGrace && !Beamed && Stem != null)
            {
                Stem.AddSlash();
            }
        }

        /// <summary>
        /// Sets string and fret only for non-rest notes on a TAB-clef staff, and marks the view as
        /// tab when it meets one; all other notes get 0 and 0. extraTranspose is added to the fret
        /// whenever the note carries a string and fret; transpose is added after that. Only a
        /// non-zero transpose leads to the negative-fret repair. If the note carries no string and
        /// fret, the values stay as the note's lookup left them.
        /// </summary>
        private void GetGuitarStringFret(Note note, int transpose, int extraTranspose, StaffData staffData, out int guitarString, out int guitarFret, out bool invalidNote)
        {
            invalidNote = false;
            guitarString = 0;
            guitarFret = 0;

            if (IsRest || staffData.ClefSign != ClefSign.TAB)
            {
                return;
            }

            if (!IsTab)
            {
                IsTab = true;
            }

            if (!note.GetGuitarStringFret(out guitarString, out guitarFret))
            {
                return;
            }

            guitarFret += extraTranspose;

            if (transpose == 0)
            {
                return;
            }

            guitarFret += transpose;

            if (guitarFret < 0)
            {
                FixNegativeFrets(note, extraTranspose, ref guitarString, ref guitarFret, out invalidNote);
            }
        }

        private void PositionArticulations(int direction, IList<ArticulationView> articulations)
        {
            if (articulations == null || articulations.Count == 0)
            {
                return;
            }

            var staffData = FirstNotehead.Staff;
            float line = staffData.YToLineRound(direction == 1 ? TopWithStem : BottomWithStem);
            bool isFloat = Mathf.Approximately(line - Mathf.Floor(line), 0);
            float defaultLine = line + (direction * (isFloat ? 1.5f : 1f));
            float y = staffData.LineToY(defaultLine);
            float oneSpaceHeight = MusicFont.SpaceHeight * 0.5f;
            bool isOutsideStaff = y < staffData.Top || y > staffData.Bottom;
            bool isAtLedgerLines = line <= 1.25f || line >= staffData.Lines - 0.25f;

            if (isOutsideStaff && isFloat && isAtLedgerLines)
            {
                y += direction * oneSpaceHeight;
            }

            for (int i = 0; i < articulations.Count; i++)
            {
                var current = articulations[i];
                var next = i < articulations.Count - 1 ? articulations[i + 1] : null;

                // Marks that must sit outside the staff are pushed to at least half a space beyond
                // its top or bottom edge.
                if (current.MustBeOutside)
                {
                    if (direction == 1 && y > staffData.Top - oneSpaceHeight)
                    {
                        y = staffData.Top - oneSpaceHeight;
                    }
                    else if (direction == -1 && y < staffData.Bottom + oneSpaceHeight)
                    {
                        y = staffData.Bottom + oneSpaceHeight;
                    }
                }

                current.Position.x = 18.5f * current.Scale;
                current.Position.y = y;
                // Inside the staff, marks step by one space; outside, with another mark to follow,
                // the step is the two marks' facing heights plus 8. Multiplying by -direction
                // moves up for 1 and down for -1.
                float gapHeight = MusicFont.SpaceHeight;

                if (next != null)
                {
                    if (y < staffData.Top || y > staffData.Bottom)
                    {
                        gapHeight = current.TopHeight + next.BottomHeight + 8;
                    }
                }

                gapHeight *= -direction;
                y += gapHeight;
            }
        }

        /// <summary>
        /// Every ahead mark gets the same spot at the staff's top, 92.5 units times its scale to
        /// the right.
        /// </summary>
        private void PositionArticulationsAhead(IList<ArticulationView> articulations)
        {
            if (articulations == null || articulations.Count == 0)
            {
                return;
            }

            var staffData = FirstNotehead.Staff;

            foreach (var current in articulations)
            {
                current.Position.x = 92.5f * current.Scale;
                current.Position.y = staffData.Top;
            }
        }

        /// <summary>
        /// Queues each Articulations element of every notation on the note; it runs once per
        /// notehead, so chord notes add their own.
        /// </summary>
        private void RequestCreateArticulationsIfNeeded(Note note)
        {
            foreach (var notation in note.Notations)
            {
                foreach (object element in (object[])notation.Values)
                {
                    if (element is Articulations articulations)
                    {
                        if (articulationRequests == null)
                        {
                            articulationRequests = new List<Articulations>();
                        }

                        articulationRequests.Add(articulations);
                    }
                }
            }
        }

        /// <summary>
        /// Queues a request for a notehead whose note has at least one dot; CreateDots places the
        /// dots later, once all noteheads are known and sorted.
        /// </summary>
        private void RequestCreateAugmentationDot(Note note, NoteheadView notehead, bool rest, int flagCount)
        {
            int dotCount = note.Dots.Length;

            if (dotCount <= 0)
            {
                return;
            }

            dotRequests.Add(new DotRequest
            {
                note = note,
                notehead = notehead,
                rest = rest,
                flagCount = flagCount
            });
        }
    }
}

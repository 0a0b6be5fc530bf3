/*
 * Turns MusicXML beam markings on notes into drawn beam lines. Add and AddBeamTremolo feed begin,
 * continue, end and hook events, note by note in score order, into AddBeam. AddBeam keeps partly
 * built levels in tempBeams and the open top-level beam in latestBeam. Finished level-1 beams go
 * to beams, higher levels become their children, and hooks attach to the latest beam. Render then
 * runs Beam.Adjust on each top-level beam that is not on a tab staff, which moves stem ends onto
 * staff lines and a slope. It then draws every beam and hook as a VectorLine on the measure canvas
 * and slashes grace stems. Clear resets all of this state between uses.
 */
using System.Collections.Generic;
using System.Linq;
using Component_MusicXml;
using Component_Vector;
using UnityEngine;

namespace Component_Gakufu
{
    public class BeamsRenderer
    {
        /// <summary>
        /// Finished level-1 beams, in the order they closed; their higher levels hang off them as
        /// children and are not listed here.
        /// </summary>
        private readonly List<Beam> beams = new List<Beam>();
        /// <summary>
        /// Notes gathered so far for each beam level number that has begun but not yet ended; a new
        /// Begin at the same number replaces the pending list.
        /// </summary>
        private readonly Dictionary<int, List<NoteView>> tempBeams = new Dictionary<int, List<NoteView>>();

        /// <summary>
        /// Top-level beam opened by the most recent level-1 Begin. It stays set after its End, so
        /// later hooks and higher-level ends still attach to it until the next level-1 Begin or
        /// Clear.
        /// </summary>
        private Beam latestBeam;

        /// <summary>
        /// Feeds each beam element of one note into AddBeam, in the order the elements are listed;
        /// a missing beam number counts as level 1. Levels are matched by number across calls, so
        /// notes must arrive in score order.
        /// </summary>
        public void Add(Note note, NoteView noteView)
        {
            // Notes without beam markings keep their flag and leave all beam state untouched.
            if (note.Beams.Length == 0)
            {
                return;
            }

            MarkNoteAsBeam(noteView);

            foreach (var beam in note.Beams)
            {
                AddBeam(noteView, beam.Value, beam.Number ?? 1, false);
            }
        }

        /// <summary>
        /// Builds the beam levels of a tremolo on one note. Levels 1 to beamCount are ordinary
        /// beams, and the next tremoloCount levels are tremolo lines. Example: beamCount 1 and
        /// tremoloCount 2 give an ordinary level 1 plus tremolo levels 2 and 3. Continue and hook
        /// values are ignored here.
        /// </summary>
        public void AddBeamTremolo(NoteView noteView, BeamValue beamValue, int beamCount, int tremoloCount)
        {
            if (beamValue != BeamValue.Begin
                && beamValue != BeamValue.End)
            {
                return;
            }

            MarkNoteAsBeam(noteView);

            for (var i = 1; i <= beamCount; i += 1)
            {
                AddBeam(noteView, beamValue, i, false);
            }

            // A whole note with no real beams gets its tremolo levels drawn as ordinary
            // full-length lines, without the tremolo inset applied in DrawBeams.
            var tremoloBounded = beamCount == 0 && noteView.NoteType == NoteTypeValue.Whole;
            for (var i = beamCount + 1; i <= beamCount + tremoloCount; i += 1)
            {
                AddBeam(noteView, beamValue, i, !tremoloBounded);
            }
        }

        /// <summary>
        /// Also drops half-open levels, so a Begin from one pass cannot pair with an End from the
        /// next.
        /// </summary>
        public void Clear()
        {
            beams.Clear();
            tempBeams.Clear();

            latestBeam = null;
        }

        /// <summary>
        /// Измеряет отклонение (если оно есть) для каждого бима в наборе
        /// </summary>
        public void Render(MusicFont musicFont)
        {
            // Every stem must be adjusted before anything is drawn, because DrawBeams reads the
            // final stem ends; beams on tab staves keep their stems as they are.
            foreach (var beam in beams)
            {
                if (beam.Notes[0].IsTab)
                {
                    continue;
                }

                // Child beams are not adjusted themselves. They share the parent's notes and
                // stems, and the parent's Adjust copies Untwist and level spacing to them.
                beam.Adjust(musicFont);
                // Stems may have moved, so each note's bounds are recomputed.
                beam.RefreshBounds();
            }

            DrawBeams(musicFont);
            DrawBeamGraceSlashes();
        }

        /// <summary>
        /// Gives every stemless note in a beam a fake stem pointing the majority way, so beam
        /// endpoints can always be read from Stem.End.
        /// </summary>
        private static void CreateMissingFakeStems(IEnumerable<NoteView> notes)
        {
            var mainStemDirection = GetMainStemDirection(notes);
            foreach (var note in notes)
            {
                if (note.Stem == null)
                {
                    note.CreateFakeStem(mainStemDirection);
                }
            }
        }

        /// <summary>
        /// Counts existing stems by direction; ties, including the case with no stems at all, give
        /// 1. Example: two stems with direction 1 and two with -1 return 1.
        /// </summary>
        private static int GetMainStemDirection(IEnumerable<NoteView> notes)
        {
            var up = 0;
            var down = 0;
            foreach (var note in notes)
            {
                if (note.Stem != null)
                {
                    if (note.Stem.Direction == 1)
                    {
                        up += 1;
                    }
                    else
                    {
                        down += 1;
                    }
                }
            }

            return up >= down ? 1 : -1;
        }

        /// <summary>
        /// A beamed note drops its flag, because the beam takes its place.
        /// </summary>
        private static void MarkNoteAsBeam(NoteView noteView)
        {
            if (noteView.Stem != null)
            {
                noteView.Stem.RemoveFlag();
            }

            noteView.Beamed = true;
        }

        /// <summary>
        /// Matches one beam event to the pending list for its level. Begin starts a list, and at
        /// level 1 also a new top beam. Continue appends only while that level is open. End closes
        /// level 1 into beams, or a higher level into a child of latestBeam. Hooks go straight to
        /// latestBeam. Example: notes A, B, C with level 1 Begin/Continue/End, plus level 2 Begin
        /// on A and End on B, give one beam A–C with a child A–B.
        /// </summary>
        private void AddBeam(NoteView noteView, BeamValue beamValue, int number, bool tremolo)
        {
            if (beamValue == BeamValue.Begin)
            {
                if (number == 1)
                {
                    latestBeam = new Beam { Tremolo = tremolo };
                }

                tempBeams[number] = new List<NoteView> { noteView };
            }
            else if (beamValue == BeamValue.Continue)
            {
                // A Continue at a level that is not open is ignored.
                if (tempBeams.ContainsKey(number))
                {
                    tempBeams[number].Add(noteView);
                }
            }
            else if (beamValue == BeamValue.End)
            {
                // An End at a level that is not open, or one that comes before any level-1 Begin,
                // is dropped.
                if (latestBeam != null && tempBeams.ContainsKey(number))
                {
                    if (number == 1)
                    {
                        tempBeams[number].Add(noteView);

                        latestBeam.Number = number;
                        // The tremolo flag passed with the End wins over the one given at Begin.
                        latestBeam.Tremolo = tremolo;
                        latestBeam.Notes.AddRange(tempBeams[number]);
                        // Removing the level lets a later Begin at the same number start fresh,
                        // and keeps stray Continues from extending a closed level.
                        tempBeams.Remove(number);

                        beams.Add(latestBeam);
                    }
                    else
                    {
                        tempBeams[number].Add(noteView);

                        var childrenBeam = new Beam { Number = number, Tremolo = tremolo };

                        childrenBeam.Notes.AddRange(tempBeams[number]);
                        tempBeams.Remove(number);
                        // ChildrenAdd also raises latestBeam.maxNumber, which sets the flag level
                        // that Adjust works with.
                        latestBeam.ChildrenAdd(childrenBeam);
                    }
                }
            }
            else if (beamValue == BeamValue.BackwardHook || beamValue == BeamValue.ForwardHook)
            {
                if (latestBeam != null)
                {
                    // Forward 1 puts the hook on the increasing-x side of its stem in DrawBeams,
                    // and -1 on the other side.
                    var hook = new Hook { Forward = beamValue == BeamValue.ForwardHook ? 1 : -1, Note = noteView, Number = number };
                    latestBeam.HooksAdd(hook);
                }
            }
        }

        /// <summary>
        /// Adds a slash to the first note's stem when that note is a slashed grace note; beams with
        /// a single note are skipped.
        /// </summary>
        private void DrawBeamGraceSlashes()
        {
            foreach (var beam in beams)
            {
                if (beam.Notes.Count <= 1)
                {
                    continue;
                }

                var firstNote = beam.Notes[0];
                if (firstNote.IsSlashedGrace && firstNote.Stem != null)
                {
                    firstNote.Stem.AddSlash();
                }
            }
        }

        /// <summary>
        /// Draws all beam levels first and then the hooks. Every endpoint is a stem end offset by
        /// its note's position and its column's position.
        /// </summary>
        private void DrawBeams(MusicFont musicFont)
        {
            // Children come after all top-level beams; each child is drawn over its own span of
            // notes.
            var beamsWithChildren = beams.SelectMany(b => b.Children);
            var enumerable = beams.Concat(beamsWithChildren);

            // Notehead width less half a stem thickness; it sets the horizontal length of each
            // hook.
            var headWidth = SpriteHelper.GetSize(musicFont.Noteheads.BlackSprite).x - musicFont.SpaceHeight * musicFont.EngravingDefaults.StemThickness * 0.5f;
            // Half the stem thickness in SpaceHeight units; beam ends are pushed outward by this
            // amount past the centre of each end stem.
            var beamRadius = musicFont.SpaceHeight * musicFont.EngravingDefaults.StemThickness * 0.5f;

            foreach (var beam in enumerable)
            {
                var notes = beam.Notes;

                // A level needs at least two notes to span; single-note levels draw nothing here.
                if (notes.Count < 2)
                {
                    continue;
                }

                CreateMissingFakeStems(notes);

                var firstNote = notes[0];
                var lastNote = notes[notes.Count - 1];

                var sidePoint1 = firstNote.Stem.End + firstNote.Position + firstNote.Column.Position;
                var sidePoint2 = lastNote.Stem.End + lastNote.Position + lastNote.Column.Position;

                var noteScale = firstNote.ScaleModifier;
                sidePoint1.x -= beamRadius * noteScale;
                sidePoint2.x += beamRadius * noteScale;

                // Shifts each end by a quarter space, which is half the beamHeight set below, in
                // that note's direction.
                sidePoint1.y += musicFont.SpaceHeight * 0.25f * firstNote.Direction * noteScale;
                sidePoint2.y += musicFont.SpaceHeight * 0.25f * lastNote.Direction * noteScale;

                // Untwist is non-zero only after AdjustMixedDirection has run; it moves the last
                // end across the stack of beams.
                if (!Mathf.Approximately(beam.Untwist, 0))
                {
                    // When the two end notes share a direction, only a two-level stack is
                    // corrected, by Untwist less 1.25 spaces. When their directions differ, the
                    // last end moves by Untwist less half a space.
                    if (firstNote.Direction == lastNote.Direction)
                    {
                        var flags = beam.maxNumber + 1;
                        if (flags == 2)
                        {
                            sidePoint2.y += (beam.Untwist - musicFont.SpaceHeight * 1.25f) * lastNote.Direction * noteScale;
                        }
                    }
                    else
                    {
                        sidePoint2.y += (beam.Untwist - musicFont.SpaceHeight * 0.5f) * lastNote.Direction * noteScale;
                    }
                }

                // Толщина линии
                var beamHeight = musicFont.SpaceHeight * 0.5f * noteScale;

                // A level line keeps a null sprite. A sloped line uses the anti-aliased sprite:
                // both ends move 1 unit against the first note's direction and the height grows by
                // 2 units, each scaled. Example: beamHeight 5 at scale 1 becomes 7.
                var sprite = Mathf.Approximately(sidePoint1.y, sidePoint2.y) ? null : musicFont.AntiAliasLineSprite;
                if (sprite != null)
                {
                    sidePoint1.y -= 1f * firstNote.Direction * noteScale;
                    sidePoint2.y -= 1f * firstNote.Direction * noteScale;

                    beamHeight += 2f * noteScale;
                }

                var line = VectorLine.Horizontal(sidePoint1, sidePoint2, beamHeight);
                line.Sprite = sprite;

                // Level n sits n-1 steps of DistanceBetweenBeams spaces from level 1, in the first
                // note's direction. Example: level 3 with SpaceHeight 10 and distance 0.75 is
                // offset by 15 units.
                var beamIndentation = beam.Number - 1;
                if (beamIndentation > 0)
                {
                    var pixelOffset = beamIndentation * musicFont.SpaceHeight * beam.DistanceBetweenBeams * noteScale;

                    line.Start.y += pixelOffset * firstNote.Direction;
                    line.End.y += pixelOffset * firstNote.Direction;
                }

                // Tremolo lines are pulled in at both ends by 0.7 space horizontally. Dividing by
                // the cosine (the dot product with right) turns that horizontal inset into a
                // length along the slope. Example: SpaceHeight 10 at scale 1 moves each end 7
                // units in x.
                if (beam.Tremolo)
                {
                    var lineDirection = line.End - line.Start;
                    lineDirection.Normalize();

                    var tremoloSize = musicFont.SpaceHeight * 0.7f * noteScale;
                    tremoloSize /= Vector2.Dot(lineDirection, Vector2.right);

                    line.Start += lineDirection * tremoloSize;
                    line.End -= lineDirection * tremoloSize;
                }

                line.SizeToFit();
                firstNote.MeasureView.VectorCanvas.Add(line);
            }

            // Hooks are held only by top-level beams. Each hook follows the slope from the first
            // stem end to the last, so the stub runs parallel to its beam.
            foreach (var beam in beams)
            {
                if (beam.Hooks.Count == 0)
                {
                    continue;
                }

                CreateMissingFakeStems(beam.Notes);

                // Define beam direction vector
                var lastNote = beam.Notes[beam.Notes.Count - 1];
                var lastEnd = lastNote.Stem.End + lastNote.Position + lastNote.Column.Position;

                var firstNote = beam.Notes[0];
                var firstEnd = firstNote.Stem.End + firstNote.Position + firstNote.Column.Position;

                var beamDirection = lastEnd - firstEnd;
                beamDirection.Normalize();

                // Dividing by the cosine keeps the hook's horizontal extent at headWidth whatever
                // the slope, so each hook end lies headWidth × scale along x from its stem, on the
                // side set by Forward.
                var projectLength = headWidth / Vector2.Dot(beamDirection, Vector2.right);

                foreach (var hook in beam.Hooks)
                {
                    // A hook with number n is offset the same way as a level-n beam.
                    var beamIndentation = hook.Number - 1;

                    var note = hook.Note;
                    var noteScale = note.ScaleModifier;

                    // Start
                    var hookStart = note.Stem.End + note.Position + note.Column.Position;

                    // End
                    var hookEnd = hookStart + beamDirection * projectLength * noteScale * hook.Forward;

                    // Same quarter-space shift and anti-alias padding as in the beam loop, but
                    // taken from the hook's own note.
                    hookStart.y += musicFont.SpaceHeight * 0.25f * note.Direction * noteScale;
                    hookEnd.y += musicFont.SpaceHeight * 0.25f * note.Direction * noteScale;

                    var beamHeight = musicFont.SpaceHeight * 0.5f * noteScale;

                    var spriteHook = !Mathf.Approximately(hookStart.y, hookEnd.y) ? musicFont.AntiAliasLineSprite : null;
                    if (spriteHook != null)
                    {
                        hookStart.y -= 1f * note.Direction * noteScale;
                        hookEnd.y -= 1f * note.Direction * noteScale;

                        beamHeight += 2f * noteScale;
                    }

                    var hookLine = VectorLine.Horizontal(hookStart, hookEnd, beamHeight);
                    hookLine.Sprite = spriteHook;

                    if (beamIndentation > 0)
                    {
                        // Hooks step by the same DistanceBetweenBeams as the beams, which is raised for
                        // four-level beams.
                        hookLine.Start.y += beamIndentation * musicFont.SpaceHeight * note.Direction * beam.DistanceBetweenBeams * noteScale;
                        hookLine.End.y += beamIndentation * musicFont.SpaceHeight * note.Direction * beam.DistanceBetweenBeams * noteScale;
                    }

                    hookLine.SizeToFit();
                    note.MeasureView.VectorCanvas.Add(hookLine);
                }
            }
        }

        /// <summary>
        /// One beam level over an ordered run of notes. A top-level beam also holds its higher
        /// levels and hooks, and running Adjust on it sets the stem ends for all of them. The
        /// cached first and last fields are filled by Adjust and read by its helper methods, so
        /// those helpers must not run before it.
        /// </summary>
        private class Beam
        {
            public readonly List<NoteView> Notes = new List<NoteView>();

            /// <summary>
            /// Highest child or hook number minus one, so maxNumber + 1 is the number of levels
            /// (the flag level); it is 0 when only level 1 exists.
            /// </summary>
            public int maxNumber;

            /// <summary>
            /// Level number: 1 for a top-level beam and 2 or more for children; it sets the
            /// vertical offset when drawn.
            /// </summary>
            public int Number;
            /// <summary>
            /// Step from one level to the next, in spaces; 0.75 by default, widened when a beam has
            /// four levels.
            /// </summary>
            public float DistanceBetweenBeams = 0.75f;

            public bool Tremolo;

            /// <summary>
            /// Total height of the beam stack, set by AdjustMixedDirection; it stays 0 for other
            /// beams.
            /// </summary>
            public float Untwist;

            private readonly List<Beam> children = new List<Beam>();
            private readonly List<Hook> hooks = new List<Hook>();

            /// <summary>
            /// Cached by Adjust for use by its helper methods.
            /// </summary>
            private NoteView firstNote;
            private StemView firstStem;
            private NoteView lastNote;
            private StemView lastStem;
            private int notesCount;

            public IEnumerable<Beam> Children
            {
                get { return children; }
            }

            public IList<Hook> Hooks
            {
                get { return hooks; }
            }

            /// <summary>
            /// Sets stem ends so the beam meets every stem. Beams whose notes point in mixed
            /// directions go to AdjustMixedDirection. Otherwise the ends are either made level (to
            /// a concave peak or to the kept side) or sloped, then snapped to staff lines, and
            /// finally the middle stems are interpolated between them.
            /// </summary>
            public void Adjust(MusicFont font)
            {
                notesCount = Notes.Count;

                // Ничего не делать, если бим слишком короткий
                if (notesCount <= 1)
                {
                    return;
                }

                // Fake stems are created first, because every helper below reads Stem.
                CreateMissingFakeStems(Notes);

                firstNote = Notes[0];
                lastNote = Notes[notesCount - 1];

                firstStem = firstNote.Stem;
                lastStem = lastNote.Stem;

                var isMixedDirection = IsMixedDirection();

                // Для групповых битов другая логика, не учитывающая наклон первой и последней ноты бима
                if (isMixedDirection)
                {
                    AdjustMixedDirection(font);
                    return;
                }

                NoteView peak;
                var slopeDirection = CalculateSlopeDirection(out peak);
                var shortestSide = CalculateShortestSide();

                // For a level beam with a middle note that reaches past both ends, both ends take
                // that note's stem end. Otherwise the end on the side named by
                // CalculateShortestSide stays put and the other end copies it.
                if (slopeDirection == Direction.Horizontal)
                {
                    if (peak != null)
                    {
                        firstStem.EndY = peak.Stem.End.y;
                        lastStem.EndY = peak.Stem.End.y;
                    }
                    else
                    {
                        if (shortestSide == Side.Start)
                        {
                            lastStem.EndY = firstStem.End.y;
                        }
                        else
                        {
                            firstStem.EndY = lastStem.End.y;
                        }
                    }

                    // Разместить концы стеблей по линейкам
                    AttachSidesToLines(firstNote);
                    AttachSidesToLines(lastNote);
                }
                else
                {
                    // Разместить концы стеблей по линейкам
                    AttachSidesToLines(firstNote);
                    AttachSidesToLines(lastNote);

                    // The ends are snapped before the slope is applied, so ApplySlopeToSides
                    // starts from a line-aligned main stem.
                    var slope = CalculateSlopeAmount();

                    ApplySlopeToSides(font, slope, shortestSide, slopeDirection, maxNumber + 1);
                }

                // Runs after both ends are final, because the middle stems are placed from them.
                InterpolateMiddleNotes();
            }

            /// <summary>
            /// Example: children at levels 2 and 3 leave maxNumber at 2, which means three levels.
            /// </summary>
            public void ChildrenAdd(Beam childrenBeam)
            {
                children.Add(childrenBeam);

                var flagCountChild = childrenBeam.Number - 1;
                if (flagCountChild > maxNumber)
                {
                    maxNumber = flagCountChild;
                }
            }

            /// <summary>
            /// A hook also raises maxNumber, so a lone level-3 hook counts as a third level.
            /// </summary>
            public void HooksAdd(Hook hook)
            {
                hooks.Add(hook);

                var flagCountChild = hook.Number - 1;
                if (flagCountChild > maxNumber)
                {
                    maxNumber = flagCountChild;
                }
            }

            public void RefreshBounds()
            {
                foreach (var note in Notes)
                {
                    note.SizeToFit();
                }
            }

            /// <summary>
            /// Mean of the stems' AnchorNoteY; returns 0 for an empty list.
            /// </summary>
            private static float CalculateAverageAnchorNoteY(List<NoteView> notes)
            {
                var count = notes.Count;
                if (count == 0)
                {
                    return 0f;
                }

                if (count == 1)
                {
                    return notes[0].Stem.AnchorNoteY;
                }

                var y = 0f;
                foreach (var note in notes)
                {
                    y += note.Stem.AnchorNoteY;
                }

                return y / count;
            }

            /// <summary>
            /// Centres the beam stack on one y value and ends each stem on the face of the stack
            /// that matches its direction.
            /// </summary>
            private void AdjustMixedDirection(MusicFont font)
            {
                var flagLevel = maxNumber + 1;

                int staffIndex1, staffIndex2;
                var isMixed = IsMixedStaff(out staffIndex1, out staffIndex2);

                float y;
                // When notes sit on two staves, the centre is the midpoint between the middles of
                // the first pair of differing staves.
                if (isMixed)
                {
                    var staff0 = Notes[0].MeasureView.Staves[staffIndex1];
                    var staff1 = Notes[0].MeasureView.Staves[staffIndex2];

                    y = (staff0.Middle + staff1.Middle) * 0.5f;
                }
                else
                {
                    // Otherwise notes are split by Direction (1 versus any other value). The
                    // midpoint of the two groups' mean anchor y is rounded to the nearest staff
                    // line, and a two-level stack then moves a further 0.375 line.
                    var upNotes = new List<NoteView>();
                    var downNotes = new List<NoteView>();

                    foreach (var note in Notes)
                    {
                        var direction = note.Direction;
                        if (direction == 1)
                        {
                            downNotes.Add(note);
                        }
                        else
                        {
                            upNotes.Add(note);
                        }
                    }

                    var upY = CalculateAverageAnchorNoteY(upNotes);
                    var downY = CalculateAverageAnchorNoteY(downNotes);

                    var middleY = (upY + downY) * 0.5f;

                    var staff0 = Notes[0].Staff;
                    var lineNumber = staff0.YToLine(middleY);

                    var round = Mathf.Round(lineNumber);

                    if (flagLevel == 2)
                    {
                        round += 0.375f;
                    }

                    y = staff0.LineToY(round);
                }

                var beamHeight = font.SpaceHeight * 0.5f;
                var spaceSizeBetweenBeams = font.SpaceHeight * (DistanceBetweenBeams - 0.5f);

                // Stack height: flagLevel beams of half a space each, plus the gaps between them.
                // Example: SpaceHeight 10, two levels and distance 0.75 give 2 × 5 + 1 × 2.5 =
                // 12.5.
                Untwist = flagLevel * beamHeight + (flagLevel - 1) * spaceSizeBetweenBeams;

                // Children copy this value so DrawBeams offsets their lines in the same way.
                foreach (var beam in Children)
                {
                    beam.Untwist = Untwist;
                }

                foreach (var note in Notes)
                {
                    // Stems with direction 1 and -1 end half the stack height away from y, on
                    // opposite sides.
                    note.Stem.EndY = y - Untwist * 0.5f * note.Direction;
                }
            }

            /// <summary>
            /// Keeps the stem on the side named by shortestSide as main and sets the other stem
            /// (sub) so the two ends differ by the chosen slope. The sign of that difference is
            /// slopeDirectionMultiplier × shortestSideMultiplier; for example, it is -1 for a
            /// Rising beam whose start side is shortest.
            /// </summary>
            private void ApplySlopeToSides(MusicFont font, float slope, Side shortestSide, Direction direction,
                int flags)
            {
                if (notesCount <= 1)
                {
                    return;
                }

                var isGrace = firstNote.IsGrace;
                var isCue = firstNote.IsCue;

                // Beams with three or more levels on non-grace notes always take a full-space
                // slope, which sends them to the general branch.
                if (flags >= 3 && !isGrace)
                {
                    slope = 1f;
                }

                var shortestSideMultiplier = shortestSide == Side.Start ? -1 : 1;
                var slopeDirectionMultiplier = direction == Direction.Rising ? 1 : -1;

                // Конечные ноты биты должны упираться в линию, если они не grace / cue
                if (!isGrace
                    && !isCue
                    && Mathf.Approximately(slope, 0.25f))
                {
                    // Quarter-space slope: the ends always finish a quarter of SpaceHeight apart.
                    // Whether main or sub moves depends on whether main already sits on a line and
                    // on the number of levels.
                    var halfSpace = font.SpaceHeight * 0.25f;
                    // Background idea of algorithm is formed a main and a short stem.
                    // Main stem always has a vertical position unchanged.
                    // Short stem adjusts its vertical position dependent on the length of the beam (flags).
                    StemView main;
                    StemView sub;
                    if ((shortestSide == Side.Start))
                    {
                        main = firstStem;
                        sub = lastStem;
                    }
                    else
                    {
                        main = lastStem;
                        sub = firstStem;
                    }

                    var noteView = main.NoteView;
                    var staffData = noteView.Staff;

                    // The origin value
                    var value = staffData.YToLine(main.EndY);

                    var isWholeValue = Mathf.Approximately(0f, value - (int)value);
                    // On a line, sub takes main's old y and main moves a quarter space the other
                    // way. Off a line with one level, main moves and sub stays at main's old y.
                    if (isWholeValue)
                    {
                        if (flags == 3)
                        {
                            main.EndY += halfSpace * slopeDirectionMultiplier * shortestSideMultiplier;
                        }

                        sub.EndY = main.EndY;
                        main.EndY -= halfSpace * slopeDirectionMultiplier * shortestSideMultiplier;
                    }
                    else
                    {
                        if (flags == 1)
                        {
                            main.EndY -= halfSpace * slopeDirectionMultiplier * shortestSideMultiplier;
                        }

                        sub.EndY = main.EndY + halfSpace * slopeDirectionMultiplier * shortestSideMultiplier;
                    }
                }
                else if (!isGrace
                         && !isCue
                         && Mathf.Approximately(slope, 0.5f))
                {
                    // Half-space slope: one level gives a difference of half of SpaceHeight, two
                    // levels three quarters. Example: SpaceHeight 10, two levels, main off a line
                    // and sign 1: main moves by -7.5, and sub ends 7.5 past the new main, at
                    // main's old y.
                    var halfSpace = font.SpaceHeight * 0.25f;
                    var space = font.SpaceHeight * 0.5f;

                    // Background idea of algorithm is formed a main and a short stem.
                    // Main stem always has a vertical position unchanged.
                    // Short stem adjusts its vertical position dependent on the length of the beam (flags).
                    StemView main;
                    StemView sub;

                    if ((shortestSide == Side.Start))
                    {
                        main = firstStem;
                        sub = lastStem;
                    }
                    else
                    {
                        main = lastStem;
                        sub = firstStem;
                    }

                    var noteView = main.NoteView;
                    var staffData = noteView.Staff;

                    // The origin value
                    var value = staffData.YToLine(main.EndY);

                    var isWholeValue = Mathf.Approximately(0f, value - (int)value);
                    if (!isWholeValue)
                    {
                        var point = halfSpace * flags;
                        if (flags == 2)
                        {
                            point += halfSpace;
                        }

                        main.EndY -= point * slopeDirectionMultiplier * shortestSideMultiplier;
                    }

                    sub.EndY = main.EndY + space * slopeDirectionMultiplier * shortestSideMultiplier;
                    if (flags == 2)
                    {
                        sub.EndY += halfSpace * slopeDirectionMultiplier * shortestSideMultiplier;
                    }
                }
                else
                {
                    // General case (grace, cue or full-space slope): sub is set to main plus slope
                    // × SpaceHeight with the same sign, and main stays as snapped.
                    var offset = font.SpaceHeight * slope;

                    StemView main;
                    StemView sub;
                    if ((shortestSide == Side.Start))
                    {
                        main = firstStem;
                        sub = lastStem;
                    }
                    else
                    {
                        main = lastStem;
                        sub = firstStem;
                    }

                    sub.EndY = main.EndY + offset * slopeDirectionMultiplier * shortestSideMultiplier;
                }
            }

            /// <summary>
            /// Moves one end stem's tip onto a staff line, or to an offset from one, depending on
            /// the flag level; it works in line numbers from Staff.YToLine. Grace and cue notes
            /// keep their tips unchanged.
            /// </summary>
            private void AttachSidesToLines(NoteView note)
            {
                // Для grace notes этот алгоритм не применяется
                if (note.IsGrace
                    // Для cue notes этот алгоритм не применяется
                    || note.IsCue)
                {
                    return;
                }

                var stem = note.Stem;
                var staff = note.Staff;

                var orig = staff.YToLine(stem.EndY);
                var endValue = orig;

                var flagLevel = maxNumber + 1;

                // Не пытайтесь упереть stem в линейку, если он и так туда упирается
                var isWholeValue = Mathf.Approximately(0f, orig - (int)orig);

                // Place stem ends on the nearest lines
                // Level 1 and 2 beams
                if (flagLevel <= 2)
                {
                    // One or two levels: an off-line tip moves a quarter line, in the opposite
                    // sign to the stem direction.
                    if (!isWholeValue)
                    {
                        endValue -= 0.25f * stem.Direction;
                    }
                }
                // Level 3 and 4 beams
                else if (flagLevel <= 4)
                {
                    // Three or four levels: an off-line tip rounds to a whole line, up for
                    // direction 1 and down otherwise.
                    if (!isWholeValue)
                    {
                        if (stem.Direction == 1)
                        {
                            endValue = Mathf.Ceil(endValue);
                        }
                        else
                        {
                            endValue = Mathf.Floor(endValue);
                        }
                    }

                    // Four levels widen the level step to 0.8333 spaces for this beam and its
                    // children, and both beam and hook drawing use this value.
                    if (flagLevel == 4)
                    {
                        DistanceBetweenBeams = 0.8333333f;

                        foreach (var beam in children)
                        {
                            beam.DistanceBetweenBeams = DistanceBetweenBeams;
                        }
                    }
                }
                // Level n beams
                else
                {
                    if (!isWholeValue)
                    {
                        if (stem.Direction == 1)
                        {
                            endValue = Mathf.Ceil(endValue);
                        }
                        else
                        {
                            endValue = Mathf.Floor(endValue);
                        }
                    }

                    // Extra offsets by level, each multiplied by the direction: level 5 adds 0.5
                    // line, 6 adds 0.25, 7 adds 1, 8 adds 0.75 (1 then -0.25), and higher levels
                    // add 1.
                    if (flagLevel == 5)
                    {
                        endValue += 1f / 2 * stem.Direction;
                    }

                    if (flagLevel == 6)
                    {
                        endValue += 1f / 4 * stem.Direction;
                    }

                    if (flagLevel > 6)
                    {
                        endValue += 1f * stem.Direction;
                    }

                    if (flagLevel == 8)
                    {
                        endValue -= 1f / 4 * stem.Direction;
                    }
                }

                if (isWholeValue)
                {
                    if (flagLevel == 4 || flagLevel == 6 || flagLevel == 8)
                    {
                        endValue += 1f * stem.Direction;
                    }
                }

                // Writes back only when the line value changed, so an untouched stem keeps its
                // exact EndY.
                if (!Mathf.Approximately(orig, endValue))
                {
                    stem.EndY = staff.LineToY(endValue);
                }
            }

            /// <summary>
            /// Picks the side whose anchor y is smaller for direction 1, and larger otherwise;
            /// equal anchors give End.
            /// </summary>
            private Side CalculateShortestSide()
            {
                if (firstNote.Stem.Direction == 1)
                {
                    return firstStem.AnchorNoteY < lastStem.AnchorNoteY ? Side.Start : Side.End;
                }
                else
                {
                    return firstStem.AnchorNoteY > lastStem.AnchorNoteY ? Side.Start : Side.End;
                }
            }

            /// <summary>
            /// Slope in spaces, chosen from the note count and the horizontal span measured in
            /// notehead widths. Example: six notes 120 units apart with heads 10 wide give 1; two
            /// notes 20 apart give 0.25.
            /// </summary>
            private float CalculateSlopeAmount()
            {
                var distance = Mathf.Abs(firstNote.GlobalPosition.x - lastNote.GlobalPosition.x);
                var headWidth = firstNote.NoteheadWidth;

                if (notesCount <= 2)
                {
                    if (distance < headWidth * 2.5f)
                    {
                        return 0.25f;
                    }
                    else
                    {
                        return 0.5f;
                    }
                }

                if (notesCount <= 4)
                {
                    return 0.5f;
                }

                if (distance < headWidth * 3f)
                {
                    return 0.5f;
                }

                if (distance > headWidth * 10f)
                {
                    return 1f;
                }

                return 0.5f;
            }

            /// <summary>
            /// A concave run is made level at its peak. Otherwise a larger first anchor y means
            /// Rising, a smaller one Falling and an equal one Horizontal, and any unpitched note
            /// forces Horizontal with no peak.
            /// </summary>
            private Direction CalculateSlopeDirection(out NoteView peak)
            {
                if (IsConcave(out peak))
                {
                    return Direction.Horizontal;
                }

                var firstAnchorNoteY = firstStem.AnchorNoteY;
                var lastAnchorNoteY = lastStem.AnchorNoteY;

                Direction slopeDirection;
                if (firstAnchorNoteY > lastAnchorNoteY)
                {
                    slopeDirection = Direction.Rising;
                }
                else if (firstAnchorNoteY < lastAnchorNoteY)
                {
                    slopeDirection = Direction.Falling;
                }
                else
                {
                    slopeDirection = Direction.Horizontal;
                }

                foreach (var note in Notes)
                {
                    if (note.IsUnpitched)
                    {
                        return Direction.Horizontal;
                    }
                }

                return slopeDirection;
            }

            /// <summary>
            /// Places each middle stem tip on the straight line between the two end tips, by x.
            /// Example: ends at x 0 and 100 with y 40 and 60 put a note at x 25 at y 45.
            /// </summary>
            private void InterpolateMiddleNotes()
            {
                if (notesCount <= 2)
                {
                    return;
                }

                var firstY = firstStem.End.y;
                var lastY = lastStem.End.y;

                var firstX = firstNote.GlobalPosition.x;
                var lastX = lastNote.GlobalPosition.x;

                for (var index = 1; index < Notes.Count - 1; index += 1)
                {
                    var note = Notes[index];
                    var noteX = note.GlobalPosition.x;
                    var t = (noteX - firstX) / (lastX - firstX);

                    note.Stem.EndY = Mathf.Lerp(firstY, lastY, t);
                }
            }

            /// <summary>
            /// Looks for a middle note whose anchor reaches the end anchors' extreme (smaller y for
            /// direction 1, larger otherwise), within 0.025. The bound moves to each qualifying
            /// note, so peak ends up as the last note that reaches the running extreme.
            /// </summary>
            private bool IsConcave(out NoteView peak)
            {
                peak = null;
                if (notesCount <= 2)
                {
                    return false;
                }

                var firstAnchorNoteY = firstStem.AnchorNoteY;
                var lastAnchorNoteY = lastStem.AnchorNoteY;

                var direction = firstStem.Direction;

                // тип, 1 или -1
                if (direction == 1)
                {
                    var minY = Mathf.Min(firstAnchorNoteY, lastAnchorNoteY);

                    for (var index = 1; index < notesCount - 1; index += 1)
                    {
                        var stem = Notes[index].Stem;
                        var anchorNoteY = stem.AnchorNoteY;

                        if (anchorNoteY - 0.025f <= minY)
                        {
                            peak = Notes[index];
                            minY = anchorNoteY;
                        }
                    }

                    return peak != null;
                }
                else
                {
                    var maxY = Mathf.Max(firstAnchorNoteY, lastAnchorNoteY);

                    for (var index = 1; index < notesCount - 1; index += 1)
                    {
                        var stem = Notes[index].Stem;
                        var anchorNoteY = stem.AnchorNoteY;

                        if (anchorNoteY + 0.025f >= maxY)
                        {
                            peak = Notes[index];
                            maxY = anchorNoteY;
                        }
                    }

                    return peak != null;
                }
            }

            /// <summary>
            /// Returns true as soon as any note's Direction differs from the first note's.
            /// </summary>
            private bool IsMixedDirection()
            {
                var direction = Notes[0].Direction;

                for (var i = 1; i < Notes.Count; i += 1)
                {
                    var newDirection = Notes[i].Direction;
                    if (newDirection != direction)
                    {
                        return true;
                    }

                    direction = newDirection;
                }

                return false;
            }

            /// <summary>
            /// Reports the first pair of neighbouring notes on different global staves: staffIndex1
            /// is the later note's staff and staffIndex2 the earlier note's. Both are 0 when all
            /// notes share a staff.
            /// </summary>
            private bool IsMixedStaff(out int staffIndex1, out int staffIndex2)
            {
                var previousIndex = Notes[0].GlobalStaffIndex;

                for (var i = 1; i < Notes.Count; i += 1)
                {
                    var index = Notes[i].GlobalStaffIndex;
                    if (index != previousIndex)
                    {
                        staffIndex1 = index;
                        staffIndex2 = previousIndex;

                        return true;
                    }

                    previousIndex = index;
                }

                staffIndex1 = staffIndex2 = 0;
                return false;
            }

            /// <summary>
            /// Rising means the first anchor y is larger than the last.
            /// </summary>
            private enum Direction
            {
                Horizontal,
                Rising,
                Falling
            }

            private enum Side
            {
                Start,
                End
            }
        }

        /// <summary>
        /// A short beam stub on one note at a given level, pointing along the beam to one side.
        /// </summary>
        private class Hook
        {
            public int Forward;
            public NoteView Note;

            public int Number;
        }
    }
}

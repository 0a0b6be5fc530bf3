/*
 * Collects ties and tuplets while notes are added in score order, and draws them once layout
 * positions exist. TiesRenderer matches tie start, continue and stop marks through a key built
 * from staff, pitch and tie number. It keeps only completed ties and draws each as a curve that
 * may span several measures. TupletsRenderer matches tuplet start and stop marks by staff and
 * number, and adds unmarked notes to the most recently opened tuplet. Its Adjust re-spaces
 * interior columns by time, and Render draws the number and an optional bracket. Clear resets both
 * renderers before a new pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Component_MusicXml;
using Component_Vector;
using UnityEngine;

namespace Component_Gakufu
{
    public class TiesRenderer
    {
        /// <summary>
        /// Holds ties that are still open, waiting for their stop mark. A second start with the
        /// same key replaces the open tie, and the replaced one is never drawn.
        /// </summary>
        readonly Dictionary<string, Tie> registry = new Dictionary<string, Tie>();
        /// <summary>
        /// Holds completed ties in the order their stop mark was seen; Render draws only these.
        /// </summary>
        readonly List<Tie> ties = new List<Tie>();

        /// <summary>
        /// Scans every notation value on the note and handles each Tied mark in the order it
        /// appears. A note with no notations or no Tied values changes nothing. If a stop is listed
        /// before a start on the same note, the stop closes the earlier tie and the start then
        /// opens a new one.
        /// </summary>
        public void AddIfNeeded(NoteheadView noteheadView)
        {
            var note = noteheadView.Note;
            if (note.Notations == null)
            {
                return;
            }
            foreach (var notation in note.Notations)
            {
                if (notation.Values == null)
                {
                    continue;
                }
                foreach (var value in notation.Values)
                {
                    var tied = value as Tied;
                    if (tied == null)
                    {
                        continue;
                    }
                    var key = CalculateKey(noteheadView.StaffIndex, note, tied);
                    Add(key, noteheadView, tied.Type, tied.Orientation);
                }
            }
        }

        /// <summary>
        /// The key includes step, octave and alter, so a tie joins only noteheads of the same pitch
        /// on the same staff. A missing tie number counts as 0. Unpitched notes use their display
        /// step and octave instead, and a note with neither pitch nor unpitched data falls back to
        /// staff and number only.
        /// </summary>
        static string CalculateKey(int staffIndex, Note note, Tied tied)
        {
            var number = tied.Number ?? 0;
            if (note.Pitch != null)
            {
                var step = note.Pitch.Step;
                var octave = note.Pitch.Octave;
                var alter = note.Pitch.Alter;
                return staffIndex + "_" + step + "_" + octave + "_" + alter + "_" + number;
            }
            if (note.Unpitched != null)
            {
                var step = note.Unpitched.DisplayStep;
                var octave = note.Unpitched.DisplayOctave;
                return staffIndex + "_" + step + "_" + octave + "_" + number;
            }
            return staffIndex + "_" + number;
        }

        void Add(string key, NoteheadView note, StartStopContinue tiedType, OverUnder? orientation)
        {
            // This lookup runs before any branch, so a start that overwrites an existing key still
            // takes the start path.
            var registered = this.registry.ContainsKey(key);
            if (tiedType == StartStopContinue.Start)
            {
                var tie = new Tie();
                tie.Notes.Add(note);
                tie.Orientation = orientation;
                this.registry[key] = tie;
            }
            else if (tiedType == StartStopContinue.Continue)
            {
                // A continue or stop without a matching open start is ignored, and no tie is
                // created.
                if (registered)
                {
                    var tie = this.registry[key];
                    tie.Notes.Add(note);
                }
            }
            else if (tiedType == StartStopContinue.Stop)
            {
                if (registered)
                {
                    var tie = this.registry[key];
                    tie.Notes.Add(note);
                    this.ties.Add(tie);
                    // Removing the key lets the same pitch start a fresh tie later.
                    this.registry.Remove(key);

                    note.NoteView.MinPadding = 48;
                }
            }
        }

        /// <summary>
        /// Drops open and finished ties alike. Without this call, Render would draw earlier ties
        /// again.
        /// </summary>
        public void Clear()
        {
            this.registry.Clear();
            this.ties.Clear();
        }

        /// <summary>
        /// For each finished tie, only the first and last noteheads shape the curve; notes added by
        /// continue marks add no geometry. Each endpoint is the sum of the notehead, note and
        /// column positions.
        /// </summary>
        public void Render(MusicFont font)
        {
            foreach (var tie in this.ties)
            {
                int direction;
                var startNoteHead = tie.Notes[0];
                var endNoteHead = tie.Notes[tie.Notes.Count - 1];
                Vector2 startPoint =
                    startNoteHead.Position + startNoteHead.NoteView.Position + startNoteHead.NoteView.Column.Position;
                Vector2 endPoint = endNoteHead.Position + endNoteHead.NoteView.Position + endNoteHead.NoteView.Column.Position;
                if (tie.Orientation.HasValue)
                {
                    // Over maps to -1 and under maps to 1. Without an explicit orientation, the
                    // start note's Direction is used.
                    direction = tie.Orientation.Value == OverUnder.Over ? -1 : 1;
                }
                else
                {
                    direction = startNoteHead.NoteView.Direction;
                }
                // A tie between two single noteheads uses the compact form. It falls back to the
                // chord form when the curve direction clashes with a note: direction 1 with an end
                // note of -1, or -1 with a start note of 1.
                bool multipleStart = startNoteHead.NoteView.Noteheads.Count > 1;
                bool multipleEnd = endNoteHead.NoteView.Noteheads.Count > 1;
                bool singleColumn = !multipleStart && !multipleEnd;
                if (singleColumn)
                {
                    if (direction == 1 && endNoteHead.NoteView.Direction == -1)
                    {
                        singleColumn = false;
                    }
                    if (direction == -1 && startNoteHead.NoteView.Direction == 1)
                    {
                        singleColumn = false;
                    }
                }
                if (singleColumn)
                {
                    // In the compact form, the start moves 26.5 units right and the end 10.5 units
                    // right. Both ends then shift in the curve direction by half the notehead
                    // height plus 0.15 space. With SpaceHeight 20 and a notehead 20 high, that
                    // shift is 13.
                    const float padding = 8;
                    startPoint.x += (18.5f + padding);
                    endPoint.x += (18.5f - padding);
                    var offset = font.SpaceHeight * 0.15f;
                    startPoint.y += (offset + startNoteHead.Size.y * 0.5f) * direction;
                    endPoint.y += (offset + endNoteHead.Size.y * 0.5f) * direction;
                }
                else {
                    // In the chord form, the start moves to 6 past the note's right width and the
                    // end to 6 before its left width. The notehead's own x is subtracted, so the
                    // result is measured from the note. Vertically, both ends shift by only a
                    // quarter space.
                    const float padding = 6;
                    startPoint.x += (startNoteHead.NoteView.RightWidth + padding - startNoteHead.Position.x);
                    endPoint.x += -(endNoteHead.NoteView.LeftWidth + padding + endNoteHead.Position.x);
                    var offset = font.SpaceHeight * 0.25f;
                    startPoint.y += offset * direction;
                    endPoint.y += offset * direction;
                }
                // The curve rises one space and takes its thickness from the engraving defaults,
                // scaled by the space height.
                var height = font.SpaceHeight * 1.0f;
                var thickness = font.SpaceHeight * font.EngravingDefaults.SlurMidpointThickness;
                // The span helper calls the callback with a measure and segment endpoints. Each
                // call adds one curve to that measure's canvas, so a tie crossing measures becomes
                // several curves.
                MeasureView.RenderMultiMeasureSpan(startNoteHead.NoteView.MeasureView, startPoint, endNoteHead.NoteView.MeasureView, endPoint, -font.SpaceHeight*2f, -font.SpaceHeight*0.5f, (m, s, e, i, c) =>
                {
                    var slur = SlursRenderer.CreateSlurView(s, e, direction, height, thickness, null);
                    // Each tie curve uses the anti-aliased line sprite instead of whatever sprite
                    // CreateSlurView assigns.
                    slur.Sprite = font.AntiAliasLineSprite;
                    m.VectorCanvas.Add(slur);
                });
            }
        }

        class Tie
        {
            public OverUnder? Orientation;
            public readonly List<NoteheadView> Notes = new List<NoteheadView>();
        }
    }

    public class TupletsRenderer
    {
        /// <summary>
        /// Started tuplets in start order, so the last entry is the innermost. A stop removes the
        /// most recently started entry.
        /// </summary>
        readonly List<TupletData> openTuplets = new List<TupletData>();
        /// <summary>
        /// Open tuplets keyed by staff and tuplet number.
        /// </summary>
        readonly Dictionary<string, TupletData> registry = new Dictionary<string, TupletData>();
        /// <summary>
        /// Finished tuplets; only these are adjusted and rendered.
        /// </summary>
        readonly List<TupletData> tuplets = new List<TupletData>();

        /// <summary>
        /// Only the first note of a chord counts, and it needs both a time modification and
        /// notations. Notes that carry notations but no tuplet mark are added to the innermost open
        /// tuplet.
        /// </summary>
        public void Add(Note note, NoteheadView notehead)
        {
            if (note.Chord)
            {
                return;
            }
            if (note.TimeModification == null)
            {
                return;
            }
            if (note.Notations == null)
            {
                return;
            }
            var anyAdded = false;
            foreach (var notation in note.Notations)
            {
                if (notation.Values == null)
                {
                    continue;
                }
                foreach (var value in notation.Values)
                {
                    var tuplet = value as Tuplet;
                    if (tuplet == null)
                    {
                        continue;
                    }
                    var key = CalculateKey(notehead.StaffIndex, tuplet);
                    Add(key, notehead, note.TimeModification, tuplet);
                    anyAdded = true;
                }
            }
            if (!anyAdded && this.openTuplets.Count > 0)
            {
                var tuplet = this.openTuplets.Last();
                tuplet.Add(notehead);
            }
        }

        static string CalculateKey(int staffIndex, Tuplet tuplet)
        {
            // A missing number defaults to 1, so an unnumbered tuplet on staff 0 gets the key
            // "0_1".
            var number = (tuplet.Number ?? 1).ToString();
            return staffIndex + "_" + number;
        }

        void Add(string key, NoteheadView noteHead, TimeModification timeModification, Tuplet tuplet)
        {
            var registered = this.registry.ContainsKey(key);
            if (tuplet.Type == StartStop.Start)
            {
                var tupletData = new TupletData();
                this.openTuplets.Add(tupletData);
                tupletData.Add(noteHead);
                // The displayed number is the actual-notes count, for example 3 for a triplet.
                tupletData.Text = timeModification.ActualNotes.ToString();
                // ShowBracket stays null when the mark does not say; Render then decides.
                tupletData.ShowBracket = tuplet.Bracket.HasValue ? tuplet.Bracket.Value == YesNo.Yes : (bool?)null;
                // Above maps to 1, and any other placement, including none, maps to -1.
                tupletData.Direction = tuplet.Placement == AboveBelow.Above ? 1 : -1;
                this.registry[key] = tupletData;
            }
            else if (tuplet.Type == StartStop.Stop)
            {
                // A stop whose key has no open start is ignored.
                if (registered)
                {
                    if (this.openTuplets.Count > 0)
                    {
                        this.openTuplets.RemoveAt(this.openTuplets.Count - 1);
                    }
                    var tupletData = this.registry[key];
                    tupletData.Add(noteHead);
                    this.tuplets.Add(tupletData);
                    this.registry.Remove(key);
                }
            }
        }

        /// <summary>
        /// Only tuplets spanning more than two columns are changed. Interior columns move to an x
        /// interpolated by tick between the first and last columns. For example, with the first
        /// column at x 100 and tick 0 and the last at x 300 and tick 480, a column at tick 160 goes
        /// to about x 166.7. A second pass then pushes later columns forward wherever the gap to
        /// the next column in the same measure falls below half a space.
        /// </summary>
        public void Adjust(MusicFont font)
        {
            foreach (var data in this.tuplets)
            {
                var count = data.Columns.Count;
                if (count <= 2)
                {
                    continue;
                }
                var first = data.Columns[0];
                var last = data.Columns[count - 1];
                var startX = first.Position.x;
                var endX = last.Position.x;
                var startTick = first.Tick;
                var endTick = last.Tick;
                for (var i = 1; i < count - 1; i++)
                {
                    var col = data.Columns[i];
                    var factor = (float)(col.Tick - startTick) / (float)(endTick - startTick);
                    col.Position.x = Mathf.Lerp(startX, endX, factor);
                }
                const float margin = 0.5f;
                var space = font.SpaceHeight * margin;
                for (var i = 1; i < count - 1; i++)
                {
                    var col = data.Columns[i];
                    var nextCol = data.Columns[i + 1];
                    // Columns in different measures are not compared, because MoveColumnsForward
                    // acts within one measure view.
                    if (col.MeasureView != nextCol.MeasureView)
                    {
                        continue;
                    }
                    // A positive move means the gap is smaller than the required space. For
                    // example, a right edge at 180, a next left edge at 175 and a space of 10 give
                    // a move of 15.
                    var move = col.Right - nextCol.Left + space;
                    if (move > 0)
                    {
                        col.MeasureView.MoveColumnsForward(nextCol, move);
                    }
                }
            }
        }

        /// <summary>
        /// Notes and Columns hold each item once, while NoteHeads keeps every notehead added.
        /// </summary>
        class TupletData
        {
            public int Direction;
            public bool? ShowBracket;
            public string Text;
            public readonly List<MeasureColumnView> Columns = new List<MeasureColumnView>();
            public readonly List<NoteheadView> NoteHeads = new List<NoteheadView>();
            public readonly List<NoteView> Notes = new List<NoteView>();

            public void Add(NoteheadView noteHead)
            {
                var note = noteHead.NoteView;
                if (!this.Notes.Contains(note))
                {
                    this.Notes.Add(note);
                }
                var column = note.Column;
                if (!this.Columns.Contains(column))
                {
                    this.Columns.Add(column);
                }
                this.NoteHeads.Add(noteHead);
            }
        }

        /// <summary>
        /// Resets open, keyed and finished tuplets; call this before a new layout pass.
        /// </summary>
        public void Clear()
        {
            this.registry.Clear();
            this.tuplets.Clear();
            this.openTuplets.Clear();
        }

        public void Render(MusicFont font)
        {
            foreach (var data in this.tuplets)
            {
                // Without an explicit choice, the bracket is shown when any note in the group is
                // unbeamed. The bracket view goes on the first note's measure canvas and uses that
                // note's scale.
                var showBracket = data.ShowBracket ?? data.Notes.Any(n => !n.Beamed);
                var start = Vector2.zero;
                var end = Vector2.zero;
                CalculateHorizontal(data.Notes, showBracket, out start.x, out end.x);
                CalculateVertical(font, data.Notes, data.Direction, showBracket, out start.y, out end.y);
                var view = new TupletBracketView(font, start, end, data.Text, data.Direction, showBracket, data.Notes[0].ScaleModifier);
                data.Notes[0].MeasureView.VectorCanvas.Add(view);
            }
        }

        /// <summary>
        /// With a bracket, the ends sit 12 units beyond the outermost noteheads. Without one, they
        /// sit at the stem x when a stem exists, so the number centres over the stems.
        /// </summary>
        static void CalculateHorizontal(IList<NoteView> notes, bool hasBracket, out float startX, out float endX)
        {
            var first = notes[0];
            var last = notes[notes.Count - 1];
            if (hasBracket)
            {
                const float padding = 12;
                startX = GetNoteSide(first, Side.Left) - padding;
                endX = GetNoteSide(last, Side.Right) + padding;
            }
            else
            {
                startX = GetStemOrNoteSide(first, Side.Left);
                endX = GetStemOrNoteSide(last, Side.Right);
            }
        }

        /// <summary>
        /// With a bracket, a band is formed from the staff widened by 1.5 spaces and the notes
        /// widened by 1 space. The start begins at the band's middle and is pushed to the edge on
        /// the -direction side, so both ends share one y. For example, SpaceHeight 10, a staff from
        /// 0 to 40 and notes from 5 to 35 give a band from -15 to 55. An above tuplet then lands at
        /// -15.
        /// </summary>
        static void CalculateVertical(MusicFont font, IList<NoteView> notes, int direction, bool hasBracket, out float startY, out float endY)
        {
            var first = notes[0];
            var last = notes[notes.Count - 1];
            var staff = first.Staff;
            if (hasBracket)
            {
                var margin = font.SpaceHeight * 1.5f;
                var staffTop = staff.Top - margin;
                var staffBottom = staff.Bottom + margin;
                float notesTop, notesBottom;
                GetNoteTopBottom(notes, out notesTop, out notesBottom);
                var padding = font.SpaceHeight * 1.0f;
                notesTop -= padding;
                notesBottom += padding;
                var top = Mathf.Min(staffTop, notesTop);
                var bottom = Mathf.Max(staffBottom, notesBottom);
                startY = (top + bottom) / 2f;
                InverseClamp(ref startY, top, bottom, -direction);
                endY = startY;
            }
            else
            {
                // Without a bracket, each end sits 1.125 spaces past its stem end toward the
                // -direction side, or at the note position if there is no stem. An end that falls
                // inside the staff is then pushed out to the matching edge.
                var offset = font.SpaceHeight * 1.125f * -direction;
                startY = first.Stem != null ? first.Stem.End.y + offset : first.GlobalPosition.y;
                endY = last.Stem != null ? last.Stem.End.y + offset : last.GlobalPosition.y;
                InverseClamp(ref startY, staff.Top, staff.Bottom, -direction);
                InverseClamp(ref endY, staff.Top, staff.Bottom, -direction);
            }
        }

        /// <summary>
        /// Takes the smallest Left or largest Right over all noteheads, then adds the note and
        /// column x to place that edge in measure coordinates.
        /// </summary>
        static float GetNoteSide(NoteView note, Side side)
        {
            if (side == Side.Left)
            {
                var left = float.MaxValue;
                foreach (var notehead in note.Noteheads)
                {
                    if (notehead.Left < left)
                    {
                        left = notehead.Left;
                    }
                }
                return note.Position.x + note.Column.Position.x + left;
            }
            var right = float.MinValue;
            foreach (var notehead in note.Noteheads)
            {
                if (notehead.Right > right)
                {
                    right = notehead.Right;
                }
            }
            return note.Position.x + note.Column.Position.x + right;
        }

        /// <summary>
        /// The extremes start at infinity and widen over stem ends, or over the first notehead's y
        /// for stemless notes.
        /// </summary>
        static void GetNoteTopBottom(IEnumerable<NoteView> notes, out float top, out float bottom)
        {
            top = float.PositiveInfinity;
            bottom = float.NegativeInfinity;
            foreach (var note in notes)
            {
                float startY, endY;
                if (note.Stem != null)
                {
                    startY = note.Stem.Start.y;
                    endY = note.Stem.End.y;
                }
                else
                {
                    startY = note.Position.y + note.Column.Position.y + note.Noteheads[0].Position.y;
                    endY = startY;
                }
                if (startY > bottom)
                {
                    bottom = startY;
                }
                if (endY > bottom)
                {
                    bottom = endY;
                }
                if (startY < top)
                {
                    top = startY;
                }
                if (endY < top)
                {
                    top = endY;
                }
            }
        }

        /// <summary>
        /// When a stem is present, its end x is returned for both sides.
        /// </summary>
        static float GetStemOrNoteSide(NoteView note, Side side)
        {
            if (note.Stem != null)
            {
                return note.Stem.End.x + note.Position.x + note.Column.Position.x;
            }
            return GetNoteSide(note, side);
        }

        /// <summary>
        /// Moves a value lying strictly between min and max out to an edge: priority -1 picks min
        /// and 1 picks max. Any other priority picks the nearer edge, with the exact middle going
        /// to min. For example, with min 0, max 40 and value 25, priority 0 gives 40. Values on or
        /// outside the edges stay unchanged.
        /// </summary>
        static void InverseClamp(ref float value, float min, float max, int priority)
        {
            if (value > min && value < max)
            {
                if (priority == -1)
                {
                    value = min;
                }
                else if (priority == 1)
                {
                    value = max;
                }
                else
                {
                    var middle = (min + max) / 2f;
                    if (value <= middle)
                    {
                        value = min;
                    }
                    else
                    {
                        value = max;
                    }
                }
            }
        }

        enum Side
        {
            Left = 0,
            Right = 1
        }

        /// <summary>
        /// Places the number text at the midpoint of the two ends. When a bracket is wanted, it
        /// draws a horizontal piece from each end toward the centre, stopping short of the middle
        /// by 0.75 of the text size. For example, a length of 200 and a text size of 20 give two
        /// 85-unit pieces. One-space hooks at both ends then point toward the direction side, inset
        /// by half the thickness so they line up with the outer ends.
        /// </summary>
        class TupletBracketView : VectorGroup
        {
            public TupletBracketView(MusicFont render, Vector2 start, Vector2 end, string text, int direction, bool showBracket, float scale)
            {
                var font = render.Tuplets.Font;
                var center = (start + end) * 0.5f;
                var stringSize = font.MeasureText(text, scale);
                Items.Add(new VectorText(font, text, scale, TextAlignment.Center, VerticalTextAlignment.Center)
                {
                    Position = center,
                });
                if (!showBracket)
                {
                    return;
                }
                var thickness = render.SpaceHeight * render.EngravingDefaults.TupletBracketThickness * scale;
                var dir = (end - start).normalized;
                var length = (start - end).magnitude;
                const float padding = 0.75f;
                var horizontal = (length * 0.5f - stringSize * padding);
                Items.Add(VectorLine.Horizontal(start, start + dir * horizontal, thickness));
                Items.Add(VectorLine.Horizontal(end, end - dir * horizontal, thickness));
                var up = new Vector2(0, render.SpaceHeight * direction);
                start += new Vector2(thickness * 0.5f, 0);
                end -= new Vector2(thickness * 0.5f, 0);
                Items.Add(VectorLine.Vertical(start, start + up, thickness));
                Items.Add(VectorLine.Vertical(end, end + up, thickness));
            }
        }
    }
}

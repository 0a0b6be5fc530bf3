/*
 * Builds one measure of a score as a Unity object that draws through a VectorCanvas, and lays it
 * out along x. Create calls Load, which turns the measure's elements into tick-sorted columns of
 * notes, chords, clefs, harmonies and directions, finishes them, and spaces them with
 * LayoutColumns to set Width. ConvertToSystemStart, AddLeftMargin, AddLeftPadding, Grow and
 * MoveColumnsForward then shift items and grow Width, and After1 adds the courtesy footer and
 * barlines and sizes the RectTransform. After2 draws staff lines from the current Width, so it
 * belongs after every widening call. Measures are chained through NextMeasureView and
 * PrevMeasureView, which DistanceTo and RenderMultiMeasureSpan walk, while TickPositions with Map
 * converts between ticks and x.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Component_MusicXml;
using Component_Vector;
using UnityEngine;

namespace Component_Gakufu
{
    /// <summary>
    /// One measure on its own canvas. Along x come the left margin (braces), the left padding
    /// (left barline and header), the columns, then the right margin (footer and right barline).
    /// </summary>
    public class MeasureView : MonoBehaviour
    {
        /// <summary>
        /// Room left of the left barline, such as for braces; growing it moves that barline too,
        /// and After2 starts the staff lines here.
        /// </summary>
        public float leftMargin;
        /// <summary>
        /// Width taken by the footer at the right end; Grow and TickPositions leave it out of the
        /// span the columns use.
        /// </summary>
        public float rightMargin;

        /// <summary>
        /// Collects arpeggio marks while notes load and draws them once in Load, after every column
        /// is finished.
        /// </summary>
        private readonly ArpeggiateRenderer arpeggiateRenderer = new ArpeggiateRenderer();
        /// <summary>
        /// Stays null unless After1 found a next measure; Ends skips it while null.
        /// </summary>
        private MeasureFooterView footer;
        /// <summary>
        /// Header room right of the left barline; with leftMargin it gives ContentStart, where tick
        /// 0 maps when no column sits at tick 0.
        /// </summary>
        private float leftPadding;
        private MeasureView nextMeasureView;

        public ScoreView ScoreView { get; private set; }
        public MeasureData MeasureData { get; private set; }
        public PartsData Staves => ScoreView.ScoreData.Staves;
        public VectorCanvas VectorCanvas { get; private set; }
        public RectTransform RectTransform { get; private set; }
        public List<MeasureColumnView> Columns { get; } = new List<MeasureColumnView>();
        public List<LyricView> LyricViews { get; } = new List<LyricView>();
        public MeasureHeaderView Header { get; private set; }
        public BarlineView LeftBarline { get; set; }
        public BarlineView RightBarline { get; set; }
        public MeasureView PrevMeasureView { get; private set; }
        public float Width { get; set; }
        public float ExtraWidth { get; private set; }
        /// <summary>
        /// Compared between neighbouring measures in RenderMultiMeasureSpan to find where one row
        /// of measures ends and the next begins.
        /// </summary>
        public int System { get; set; }

        public MeasureView NextMeasureView
        {
            get { return nextMeasureView; }
            // Setting A.NextMeasureView = B also sets B.PrevMeasureView = A; setting null leaves
            // the old next measure's back link in place.
            set
            {
                nextMeasureView = value;
                if (value != null)
                {
                    value.PrevMeasureView = this;
                }
            }
        }

        /// <summary>
        /// The staff block, from the top line of the first staff to the bottom line of the last.
        /// </summary>
        public float Height => Staves[Staves.Count - 1].Bottom;

        /// <summary>
        /// Each read of Top or Bottom runs Bounds, which walks and fits every canvas item.
        /// </summary>
        public float Top => Bounds().x;

        public float Bottom => Bounds().y;

        private float ContentStart => leftMargin + leftPadding;

        /// <summary>
        /// With no columns, the content start stands in for the first column.
        /// </summary>
        private float FirstColumnX => Columns.Count > 0 ? Columns[0].Position.x : ContentStart;

        /// <summary>
        /// The right-hand items that shift whenever the measure widens; the footer and right
        /// barline are skipped until they exist.
        /// </summary>
        private IEnumerable<VectorItem> Ends => new VectorItem[] { footer, RightBarline }.Where(i => i != null);

        public static MeasureView Create(ScoreView scoreView, MeasureData measureData)
        {
            var gameObject = new GameObject("Measure " + (measureData.Index + 1), typeof(RectTransform));
            gameObject.transform.SetParent(scoreView.transform, false);
            var measureView = gameObject.AddComponent<MeasureView>();
            measureView.Load(scoreView, measureData);
            return measureView;
        }

        /// <summary>
        /// Splits a span into one piece per system. A piece that goes on in the next system ends
        /// at its last measure's right edge plus endOffset; the next piece starts at its first
        /// column plus startOffset. Points are in each piece's measure coordinates.
        /// </summary>
        public static void RenderMultiMeasureSpan(MeasureView startMeasure, Vector2 start, MeasureView endMeasure, Vector2 end, float startOffset, float endOffset, Action<MeasureView, Vector2, Vector2, int, int> render)
        {
            // Each entry is the first measure of a row that the span touches, starting with
            // startMeasure.
            var pieces = new List<MeasureView> { startMeasure };
            var measure = startMeasure;
            for (; measure != null && measure != endMeasure; measure = measure.NextMeasureView)
            {
                if (measure.NextMeasureView != null && measure.NextMeasureView.System != measure.System)
                {
                    pieces.Add(measure.NextMeasureView);
                }
            }
            // The chain ended without reaching endMeasure, so only the first piece is kept, and it
            // runs straight to endMeasure through DistanceTo.
            if (measure == null)
            {
                pieces.RemoveRange(1, pieces.Count - 1);
            }

            for (var i = 0; i < pieces.Count; i++)
            {
                var piece = pieces[i];
                // The first piece keeps the start height; every later piece uses the end height.
                var y = i == 0 ? start.y : end.y;
                var s = i == 0 ? start : new Vector2(piece.FirstColumnX + startOffset, y);
                Vector2 e;
                if (i == pieces.Count - 1)
                {
                    // end is in endMeasure's coordinates, and adding the widths in between moves
                    // it into this piece's: with measures of widths 100 and 120 before endMeasure,
                    // end.x 30 becomes 250.
                    e = new Vector2(end.x + piece.DistanceTo(endMeasure), end.y);
                }
                else
                {
                    // The last measure of this piece is the one just before the next piece's first
                    // measure.
                    var last = pieces[i + 1].PrevMeasureView;
                    // Example: a piece whose first measure is 100 wide and whose last measure is
                    // 150 wide, with endOffset 5: DistanceTo gives 100 and e.x is 100 + 150 + 5 =
                    // 255.
                    e = new Vector2(piece.DistanceTo(last) + last.Width + endOffset, y);
                }
                // The index and count let the callback tell the first, middle and last pieces
                // apart.
                render(piece, s, e, i, pieces.Count);
            }
        }

        /// <summary>
        /// Margin lies left of the left barline, so that barline moves along with the columns, the
        /// right-hand items and the header.
        /// </summary>
        public void AddLeftMargin(float value)
        {
            leftMargin += value;
            Width += value;
            Move(Columns.Concat(Ends).Append(Header).Append(LeftBarline).Where(i => i != null), value);
        }

        /// <summary>
        /// Padding lies right of the left barline, so that barline stays while the header, columns
        /// and right-hand items move.
        /// </summary>
        public void AddLeftPadding(float value)
        {
            leftPadding += value;
            Width += value;
            Move(Columns.Concat(Ends).Append(Header).Where(i => i != null), value);
        }

        /// <summary>
        /// Courtesy signs of the next measure, with the right barline between the clef and the key,
        /// then the bounds that the layout reads.
        /// </summary>
        public void After1()
        {
            var font = ScoreView.MusicFont;
            if (NextMeasureView != null)
            {
                // The footer shows the next measure's header signs and starts at the current right
                // edge.
                footer = new MeasureFooterView(this, font, NextMeasureView.MeasureData.Header);
                footer.Position.x = Width;
                VectorCanvas.Add(footer);
                // Width grows by the footer less its BarlineOffset for now, while rightMargin
                // takes the whole footer width; the held-back part is added once the barlines
                // exist.
                Width += footer.Size.x - footer.BarlineOffset;
                rightMargin += footer.Size.x;
            }
            // The barlines are rendered after the footer is placed and before the rest of the
            // width is added.
            BarlinesRenderer.Render(this, font, Staves, false);
            if (footer != null)
            {
                // Footer parts right of the barline move aside by the barline's width. With a
                // footer 30 wide and BarlineOffset 10, Width grows 20 before the barlines and 10
                // after.
                footer.MoveRights(RightBarline.Size.x);
                Width += footer.BarlineOffset;
            }
            // Sizes the columns and the RectTransform from the Width reached so far.
            UpdateBounds();
        }

        /// <summary>
        /// Staff lines run from the left margin to the final width, under everything else.
        /// </summary>
        public void After2()
        {
            var font = ScoreView.MusicFont;
            // Walking the staves from the last one up while inserting each at index 0 leaves them
            // first-staff-first at the front of the item list.
            for (var i = Staves.Count - 1; i >= 0; i--)
            {
                var staff = Staves[i];
                // Lines start at leftMargin and span Width - leftMargin, so they need the width
                // after every margin, padding and growth step.
                var staffView = new StaffView(font, leftMargin, Width - leftMargin, staff.SpaceHeight, staff.Lines);
                staffView.Position.y = staff.Top;
                VectorCanvas.Insert(0, staffView);
            }
        }

        /// <summary>
        /// Maps a 0-to-1 displacement in time to x, straight between the columns and the end of
        /// the content.
        /// </summary>
        public float CalculatePositionX(float offset)
        {
            // Example: HighestTick 960 and offset 0.5 give tick 480, and between the points (0,
            // 20) and (960, 200) that maps to x 110.
            return Map(TickPositions(), offset * MeasureData.HighestTick, p => p.x, p => p.y);
        }

        /// <summary>
        /// A system start carries braces, the header (clef, key, time) and a one-piece barline.
        /// </summary>
        public void ConvertToSystemStart()
        {
            var font = ScoreView.MusicFont;
            BracesRenderer.Render(this, font, Staves);

            var header = new MeasureHeaderView(this, font, MeasureData.Header);
            // The header stands one space right of the left margin and the left barline.
            var x = leftMargin + (LeftBarline != null ? LeftBarline.Size.x : 0f) + font.SpaceHeight;
            // Padding grows by the header width plus one space. The header's x is set and Header
            // is assigned only after this call, so AddLeftPadding does not also shift the new
            // header.
            AddLeftPadding(header.Size.x + font.SpaceHeight);
            header.Position.x = x;
            Header = header;
            VectorCanvas.Add(header);

            BarlinesRenderer.ConvertToSystemStart(this, font, Staves);
        }

        public void CreateArpeggiateIfNeeded(NoteheadView notehead)
        {
            // Each Arpeggiate among the note's notations is queued; nothing is drawn until Load
            // calls the renderer's Render.
            foreach (var arpeggiate in notehead.Note.Notations.SelectMany(n => n.Values).OfType<Arpeggiate>())
            {
                arpeggiateRenderer.Add(notehead, arpeggiate);
            }
        }

        /// <summary>
        /// The x distance to another measure's origin when the measures between stand in one row.
        /// </summary>
        public float DistanceTo(MeasureView other)
        {
            var distance = 0f;
            // Sums widths going forward: if A is 100 wide and B is 120 wide, A.DistanceTo(C) is
            // 220 when C follows B.
            for (var measure = this; measure != null; measure = measure.NextMeasureView)
            {
                if (measure == other)
                {
                    return distance;
                }
                distance += measure.Width;
            }
            // When other is not ahead, the distance is measured from other to this and negated, so
            // C.DistanceTo(A) is -220.
            return -other.DistanceTo(this);
        }

        public Clef GetClef(int staffIndex, int tick)
        {
            return ScoreView.ScoreData.Clefs.Get(MeasureData.Index, staffIndex, tick);
        }

        public Clef GetClef(int part, int staff, int tick)
        {
            // Turns a part and its staff number into the flat staff index that the clef table
            // uses.
            return GetClef(Staves.GetIndex(part, staff), tick);
        }

        public float GetDisplacementInMeasure(float innerOffset)
        {
            // The inverse of CalculatePositionX: x goes to a tick along the same points, then to a
            // 0-to-1 fraction. A measure with no ticks gives 0.
            var tick = Map(TickPositions(), innerOffset, p => p.y, p => p.x);
            return MeasureData.HighestTick > 0 ? tick / MeasureData.HighestTick : 0f;
        }

        public int GetFifths(int staffIndex)
        {
            return ScoreView.ScoreData.Keys.Get(MeasureData.Index, staffIndex);
        }

        public int GetTranspose(int staffIndex)
        {
            return ScoreView.ScoreData.Transposes.Get(MeasureData.Index, staffIndex);
        }

        /// <summary>
        /// Stretches (or squeezes) the columns away from the first one so the measure becomes
        /// value wider; the footer and right barline move by the whole value.
        /// </summary>
        public void Grow(float value)
        {
            var first = FirstColumnX;
            var span = Width - rightMargin - first;
            // Example: a first column at 20, Width 200 and rightMargin 30 give a span of 150.
            // Growing by 30 gives factor 1.2, so a column at 95 moves to 20 + 75 * 1.2 = 110. With
            // no span the columns stay and only the ends move.
            var factor = span > 0 ? (span + value) / span : 1f;
            foreach (var column in Columns)
            {
                column.Position.x = first + (column.Position.x - first) * factor;
            }
            Move(Ends, value);
            Width += value;
        }

        /// <summary>
        /// Items that sit left of this measure's origin keep their place against the previous
        /// measure when it widens.
        /// </summary>
        public void MoveBeforeMeasureGroup(float value)
        {
            // The item list is copied first, and only items lying wholly left of the origin are
            // moved.
            Move(VectorCanvas.Items.Where(i => i.Right < 0).ToList(), value);
        }

        public void MoveColumnsForward(MeasureColumnView column, float value)
        {
            // The given column and every column after it move. A column not in the list gives
            // IndexOf -1, and Skip(-1) then moves every column.
            Move(Columns.Skip(Columns.IndexOf(column)).Concat(Ends).ToList(), value);
            Width += value;
        }

        public void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }

        public void UpdateBounds()
        {
            foreach (var column in Columns)
            {
                column.UpdateBounds();
            }
            // The canvas is sized to the staff block only; items above or below it show up in Top
            // and Bottom instead.
            RectTransform.sizeDelta = new Vector2(Width, Height);
        }

        public void UpdateExtraWidth(float x)
        {
            // Keeps the largest overhang past Width; it starts at 0 and never drops. Width 200 and
            // x 215 give 15.
            ExtraWidth = Mathf.Max(ExtraWidth, x - Width);
        }

        private static void Move(IEnumerable<VectorItem> items, float value)
        {
            foreach (var item in items)
            {
                item.Position.x += value;
            }
        }

        /// <summary>
        /// Interpolates along the points, from one coordinate to the other; values outside clamp
        /// to the ends.
        /// </summary>
        private static float Map(IList<Vector2> points, float value, Func<Vector2, float> from, Func<Vector2, float> to)
        {
            // The first point at or past value, or else the last point, picks the segment. Lerp
            // clamps its fraction, so values outside the points map to the nearer end.
            for (var i = 1; i < points.Count; i++)
            {
                if (value <= from(points[i]) || i == points.Count - 1)
                {
                    var a = points[i - 1];
                    var span = from(points[i]) - from(a);
                    // Two points at the same coordinate give the earlier point's value instead of
                    // dividing by zero.
                    return span > 0 ? Mathf.Lerp(to(a), to(points[i]), (value - from(a)) / span) : to(a);
                }
            }
            // Reached only with fewer than two points; TickPositions always supplies at least two.
            return to(points[0]);
        }

        /// <summary>
        /// A column's onset gets its shortest note's advance, cut down to the time until the next
        /// onset when that comes sooner.
        /// </summary>
        private static float Advance(MeasureColumnView column, float nextTick)
        {
            // The shortest positive note duration in the column, or 0 when there is none, which
            // keeps the full advance.
            var shortest = column.Notes.Select(n => n.Note.Duration ?? 0).Where(d => d > 0).DefaultIfEmpty(0).Min();
            var gap = nextTick - column.Tick;
            // Example: advance 40, shortest note 480 and the next onset 240 later: since 480 >
            // 240, the advance drops to 40 * 240 / 480 = 20.
            return shortest > gap ? column.Advance * gap / shortest : column.Advance;
        }

        private Vector2 Bounds()
        {
            // Starting from 0 and Height keeps the bounds at least as tall as the staff block;
            // each item is fitted before its edges are read.
            var top = 0f;
            var bottom = Height;
            foreach (var item in VectorCanvas.Items)
            {
                (item as VectorGroup)?.SizeToFit();
                (item as VectorLine)?.SizeToFit();
                top = Mathf.Min(top, item.Top);
                bottom = Mathf.Max(bottom, item.Bottom);
            }
            return new Vector2(top, bottom);
        }

        private MeasureColumnView GetOrCreateColumn(int tick)
        {
            // Columns stay sorted by tick with one column per tick; a repeated tick returns the
            // existing column.
            var index = Columns.IndexForSortedInsert(tick, out var exists);
            if (!exists)
            {
                Columns.Insert(index, new MeasureColumnView { MeasureView = this, Tick = tick });
            }
            return Columns[index];
        }

        /// <summary>
        /// Columns stand left to right with one space before the first; each next one keeps its
        /// predecessor's advance and at least the widths of both plus a padding apart.
        /// </summary>
        private void LayoutColumns(MusicFont font)
        {
            var space = font.SpaceHeight;
            MeasureColumnView previous = null;
            // x is measured from the canvas origin; margin and padding added later shift the
            // columns with them.
            var x = 0f;
            foreach (var column in Columns)
            {
                // Padding is at least half a space, or the largest minimum padding that any staff
                // of the column asks for.
                var padding = Mathf.Max(space * 0.5f, column.Staves.Select(s => s.MinPadding).DefaultIfEmpty(0).Max());
                // Example with space 10: a first column with LeftWidth 5 stands at 15. If it has
                // advance 30 and RightWidth 8, and the next column has LeftWidth 6 and padding 5,
                // the next stands at max(15 + 30, 15 + 8 + 5 + 6) = 45.
                x = previous == null
                    ? space + column.LeftWidth
                    : Mathf.Max(x + Advance(previous, column.Tick), x + previous.RightWidth + padding + column.LeftWidth);
                column.Position.x = x;
                previous = column;
            }
            // An empty measure is four spaces wide. Otherwise the last column gets the larger of
            // its advance to the measure's end and its right width plus a space.
            Width = previous == null
                ? space * 4
                : x + Mathf.Max(Advance(previous, MeasureData.HighestTick), previous.RightWidth + space);
        }

        private void Load(ScoreView scoreView, MeasureData measureData)
        {
            ScoreView = scoreView;
            MeasureData = measureData;
            var font = scoreView.MusicFont;
            RectTransform = GetComponent<RectTransform>();
            // Anchors and pivot sit at the top-left corner, so positions count from the measure's
            // top-left.
            RectTransform.anchorMin = RectTransform.anchorMax = RectTransform.pivot = new Vector2(0, 1);
            VectorCanvas = gameObject.AddComponent<VectorCanvas>();
            VectorCanvas.Initialize(font.WhiteSprite, font.Color, scoreView.ScoreMaterial);

            // The last note that opened a column; later chord notes join it instead of making
            // their own column.
            NoteView chordBase = null;
            foreach (var element in measureData.Elements)
            {
                switch (element.Object)
                {
                    // A chord note with nothing before it falls through to the next case and opens
                    // a column itself.
                    case Note note when note.Chord && chordBase != null:
                        chordBase.AddNoteToChord(note);
                        break;
                    case Note note:
                        var column = GetOrCreateColumn(element.Tick);
                        chordBase = new NoteView(this, column, font, note, element.Tick, element.Part);
                        column.Add(chordBase);
                        break;
                    // Only clef changes after the measure's start become columns; attributes at
                    // tick 0 are not drawn here.
                    case Attributes attributes when element.Tick > 0 && attributes.Clefs != null:
                        AddClefs(attributes, element, font);
                        break;
                    case Harmony harmony:
                        // Staff numbers in the data start at 1 and default to 1.
                        var staff = Staves.GetIndex(element.Part, (harmony.Staff ?? 1) - 1);
                        var text = harmony.GetText(scoreView.Transpose, GetFifths(staff));
                        // A harmony with no text adds nothing and creates no column.
                        if (text != null)
                        {
                            GetOrCreateColumn(element.Tick).AddHarmony(text, staff);
                        }
                        break;
                    case Direction direction:
                        AddDirection(direction, element);
                        break;
                }
            }

            // Note views are finished before accidentals are fixed and each column is finished,
            // and every column is finished before the arpeggios are drawn.
            foreach (var column in Columns)
            {
                foreach (var noteView in column.Notes.Concat(column.GraceNotes))
                {
                    noteView.UpdateAfterMeasureLoaded();
                }
                column.FixAccidentals();
                column.After(font);
            }
            arpeggiateRenderer.Render(font);
            // Links are worked out against the full column list once all columns are finished, and
            // layout runs last.
            for (var i = 0; i < Columns.Count; i++)
            {
                Columns[i].CalculateLinks(Columns, i);
                VectorCanvas.Add(Columns[i]);
            }
            LayoutColumns(font);
        }

        /// <summary>
        /// (tick, x) points: each column at its first notehead's centre, then the end of the
        /// content at the measure's last tick.
        /// </summary>
        private List<Vector2> TickPositions()
        {
            // With no notes, a column's point sits at its own x.
            var points = Columns.Select(c => new Vector2(c.Tick, c.Position.x + (c.Notes.Count > 0 ? c.Notes[0].NoteheadWidth * 0.5f : 0f))).ToList();
            // points[0].x holds a tick: without a column at tick 0, tick 0 is pinned to
            // ContentStart. An empty measure gets that point alone.
            if (points.Count == 0 || points[0].x > 0)
            {
                points.Insert(0, new Vector2(0, ContentStart));
            }
            // The end point sits at the measure's last tick, but never before the last column's
            // tick, at Width less the footer. Every list therefore has at least two points.
            points.Add(new Vector2(Mathf.Max(MeasureData.HighestTick, points[points.Count - 1].x), Width - rightMargin));
            return points;
        }

        private void AddClefs(Attributes attributes, MeasureElementData element, MusicFont font)
        {
            foreach (var clef in attributes.Clefs)
            {
                // Clef numbers start at 1; the view is placed on that staff's lines and added to
                // the column at the clef's tick.
                var staff = Staves.GetIndex(element.Part, (clef.Number ?? 1) - 1);
                var clefView = new ClefView(font, clef.Sign, Staves[staff].Lines, clef.ClefOctaveChange ?? 0, true);
                clefView.UpdatePosition(clef.Sign, Staves[staff], clef.LineOrDefault());
                GetOrCreateColumn(element.Tick).AddClef(clefView, staff);
            }
        }

        private void AddDirection(Direction direction, MeasureElementData element)
        {
            // The column is created before the types are checked, so a direction with no drawn
            // type still leaves a column at its tick.
            var column = GetOrCreateColumn(element.Tick);
            var staff = Staves.GetIndex(element.Part, (direction.Staff ?? 1) - 1);
            var directions = ScoreView.DirectionsRenderer;
            foreach (var type in direction.DirectionTypes)
            {
                switch (type)
                {
                    case FormattedText text:
                        directions.Add(direction, text, column, staff);
                        break;
                    case List<FormattedText> texts:
                        texts.ForEach(t => directions.Add(direction, t, column, staff));
                        break;
                    case OtherDirection other:
                        directions.Add(direction, other, column, staff);
                        break;
                    case Dynamics[] dynamics:
                        foreach (var d in dynamics)
                        {
                            // Each dynamic's text joins its Empty values, using a StringNode's
                            // value where there is one and the element name otherwise.
                            directions.Add(direction, d, string.Concat(d.Values.OfType<Empty>().Select(v => (v as StringNode)?.Value ?? v.ElementName)), column, staff);
                        }
                        break;
                    case Wedge wedge:
                        directions.AddIfNeeded(direction, wedge, null, column, staff);
                        break;
                    case Pedal pedal:
                        directions.Add(direction, pedal, column, staff);
                        break;
                    case OctaveShift octaveShift:
                        ScoreView.OctaveShiftsRenderer.Add(direction, octaveShift, column, staff);
                        // Octave shifts are both drawn and passed on to update that staff's
                        // current shift.
                        ScoreView.OctaveShiftsRenderer.AddOrRemoveCurrentShift(direction, octaveShift, staff);
                        break;
                    case Metronome metronome:
                        // Only the first metronome mark set is kept; later ones leave it
                        // unchanged.
                        ScoreView.MetronomeMark = ScoreView.MetronomeMark ?? metronome.ToText();
                        break;
                }
            }
        }
    }
}

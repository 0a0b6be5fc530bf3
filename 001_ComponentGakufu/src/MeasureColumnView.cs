/*
 * Represents one tick position of a measure, grouping its notes into per-staff sub-views that are
 * created on demand and keyed by global staff index. Notes, clefs and harmony are added first;
 * After then sizes the column, moves rests among multiple voices, places the requested clefs left
 * of their staves, resolves voice notehead collisions and lays out grace notes, sizing again at
 * the end. CalculateLinks connects neighbouring columns and chains each staff to the nearest
 * earlier column holding the same index. FixAccidentals spaces accidental glyphs left of their
 * noteheads and drops repeats on the same line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Component_MusicXml;
using UnityEngine;
using Component_Vector;

namespace Component_Gakufu
{
    public class MeasureColumnView : VectorGroup, IComparable<int>
    {
        public float EndDisplacement;
        public MeasureView MeasureView;
        public MeasureColumnView NextColumn;
        public MeasureColumnView PreviousColumn;
        public float StartDisplacement;
        public int Tick;

        /// <summary>
        /// Clef placement waits for After, because each clef's x depends on the staff's measured
        /// left width.
        /// </summary>
        private List<KeyValuePair<int, ClefView>> clefRequests;

        public readonly List<NoteView> GraceNotes = new List<NoteView>();
        public readonly Dictionary<int, HarmonyView> HarmonyViews = new Dictionary<int, HarmonyView>();
        public readonly List<NoteView> Notes = new List<NoteView>();
        private readonly Dictionary<int, MeasureColumnStaffView> staves = new Dictionary<int, MeasureColumnStaffView>();

        /// <summary>
        /// The shortest advance among regular notes sets the column's step; a column without
        /// regular notes advances 0.
        /// </summary>
        public float Advance
        {
            get
            {
                if (Notes.Count == 0)
                {
                    return 0f;
                }

                var advance = Notes.Min(n => n.Advance);

                return advance;
            }
        }

        public IEnumerable<MeasureColumnStaffView> Staves => staves.Values;

        /// <summary>
        /// A note goes both to its staff view, which sorts grace from regular notes, and to this
        /// column's lists; StaffView is assigned before AfterStaffViewAssign runs.
        /// </summary>
        public void Add(NoteView noteView)
        {
            var staff = GetOrCreateStaff(noteView.GlobalStaffIndex);
            staff.Add(noteView);

            if (noteView.IsGrace)
            {
                GraceNotes.Add(noteView);
            }
            else
            {
                Notes.Add(noteView);
            }

            noteView.StaffView = staff;
            noteView.AfterStaffViewAssign();
        }

        public void AddClef(ClefView clefView, int staff)
        {
            if (clefRequests == null)
            {
                clefRequests = new List<KeyValuePair<int, ClefView>>();
            }

            clefRequests.Add(new KeyValuePair<int, ClefView>(staff, clefView));
        }

        /// <summary>
        /// Only the first harmony per staff index is kept; later calls for that staff are ignored.
        /// </summary>
        public void AddHarmony(string text, int staffIndex)
        {
            if (HarmonyViews.ContainsKey(staffIndex))
            {
                return;
            }

            var harmonyView = new HarmonyView(MeasureView.ScoreView.MusicFont, text, staffIndex, MeasureView.ScoreView.SecondaryColor);
            harmonyView.Position.x = 18.5f;
            harmonyView.Position.y = MeasureView.ScoreView.ScoreData.Staves[staffIndex].Middle;
            var staffView = GetOrCreateStaff(staffIndex);
            staffView.Items.Add(harmonyView);
            HarmonyViews.Add(staffIndex, harmonyView);
        }

        public void After(MusicFont font)
        {
            SizeToFit();
            FixMultiVoiceRests();

            // Each clef sits half a space plus its own width left of the staff's current left
            // extent; e.g. width 30, space height 20 and LeftWidth 15 give x = -30 - 10 - 15 =
            // -55.
            if (clefRequests != null && clefRequests.Count > 0)
            {
                var spacing = font.SpaceHeight * 0.5f;
                SizeToFit();

                foreach (var request in clefRequests)
                {
                    var staff = GetOrCreateStaff(request.Key);
                    var clefWidth = request.Value.Size.x;
                    request.Value.Position.x = -clefWidth - spacing - staff.LeftWidth;
                    staff.Items.Add(request.Value);
                }
            }

            // Collisions are fixed on every staff before any grace notes are laid out, since grace
            // layout reads each staff's left width after those shifts.
            foreach (var staff in Staves)
            {
                staff.FixMultiVoiceNoteheadCollisions();
            }

            foreach (var staff in Staves)
            {
                staff.LayoutGraceNotes();
            }

            SizeToFit();
        }

        /// <summary>
        /// Only staves existing at call time are linked; a PreviousStaff may lie several columns
        /// back when the columns between lack that staff index, and the reverse NextStaff link is
        /// set on it.
        /// </summary>
        public void CalculateLinks(List<MeasureColumnView> columns, int index)
        {
            if (index > 0)
            {
                PreviousColumn = columns[index - 1];
            }

            if (index < columns.Count - 1)
            {
                NextColumn = columns[index + 1];
            }

            foreach (var pair in staves)
            {
                pair.Value.PreviousStaff = GetPreviousColumnStaff(columns, index, pair.Key);

                if (pair.Value.PreviousStaff != null)
                {
                    pair.Value.PreviousStaff.NextStaff = pair.Value;
                }
            }
        }

        /// <summary>
        /// Compares by Tick alone, so a column can be ordered against a raw tick value.
        /// </summary>
        public int CompareTo(int other)
        {
            return Tick.CompareTo(other);
        }

        /// <summary>
        /// Regular notes share one pass so their accidentals avoid each other; each grace note is
        /// processed on its own.
        /// </summary>
        public void FixAccidentals()
        {
            FixAccidentals(Notes);

            foreach (var grace in GraceNotes)
            {
                FixAccidentals(new[] { grace });
            }
        }

        public MeasureColumnStaffView GetOrCreateStaff(int staff)
        {
            MeasureColumnStaffView staffView;

            if (!staves.TryGetValue(staff, out staffView))
            {
                // New staff views also join Items, becoming children of the column group.
                staffView = new MeasureColumnStaffView() { Column = this, StaffIndex = staff };
                Items.Add(staffView);
                staves[staff] = staffView;
            }

            return staffView;
        }

        public MeasureColumnStaffView GetStaff(int staff)
        {
            return staves.ContainsKey(staff) ? staves[staff] : null;
        }

        public void UpdateBounds()
        {
            foreach (var staff in staves.Values)
            {
                staff.SizeToFit();
            }
        }

        private static void FixAccidentals(IList<NoteView> notes)
        {
            if (notes.Count == 0)
            {
                return;
            }

            var unsorted = new List<AccidentalView>();
            var accidentals = new List<AccidentalView>();
            var noteheads = new List<VectorItem>();
            var sameLines = new Dictionary<int, HashSet<AccidentalValue>>();

            foreach (var n in notes)
            {
                foreach (var a in n.accidentals)
                {
                    unsorted.Add(a);
                }

                foreach (var notehead in n.Noteheads)
                {
                    noteheads.Add(notehead);
                }
            }

            // Sorted by y, each accidental is then checked only against those placed before it.
            unsorted.Sort((a, b) => a.Position.y.CompareTo(b.Position.y));

            foreach (var current in unsorted)
            {
                // Start 8 units left of its own notehead; each overlapping notehead then sets x
                // anew, so the last overlap in list order decides the position.
                current.Position.x = current.Notehead.Left - current.Size.x - 8;

                foreach (var notehead in noteheads)
                {
                    if (current.Intersects(notehead))
                    {
                        current.Position.x = notehead.Left - current.Size.x - 8;
                    }
                }

                // Against accidentals already placed, the gap is only 2 units.
                foreach (var a in accidentals)
                {
                    if (current.Intersects(a))
                    {
                        current.Position.x = a.Left - current.Size.x - 2;
                    }
                }

                accidentals.Add(current);

                // Accidentals are grouped by rounded notehead y; a second accidental with the same
                // value on that line is removed from its note and from the placed list after being
                // positioned.
                var sameLine = Mathf.RoundToInt(current.Notehead.Position.y);
                HashSet<AccidentalValue> sameLineAccidentalValues;

                if (sameLines.TryGetValue(sameLine, out sameLineAccidentalValues))
                {
                    if (sameLineAccidentalValues.Contains(current.Value))
                    {
                        current.Notehead.NoteView.RemoveAccidental(current);
                        accidentals.Remove(current);
                    }
                    else
                    {
                        sameLineAccidentalValues.Add(current.Value);
                    }
                }
                else
                {
                    sameLines.Add(sameLine, new HashSet<AccidentalValue> { current.Value });
                }
            }
        }

        /// <summary>
        /// Scans backwards from the column before index and returns the first staff view with that
        /// index, or null.
        /// </summary>
        private static MeasureColumnStaffView GetPreviousColumnStaff(IList<MeasureColumnView> columns, int index, int staff)
        {
            for (var i = index - 1; i >= 0; i--)
            {
                if (columns[i].staves.ContainsKey(staff))
                {
                    return columns[i].staves[staff];
                }
            }

            return null;
        }

        private void FixMultiVoiceRests()
        {
            foreach (var staff in Staves)
            {
                if (staff.Notes.Count <= 1 || !staff.Notes.Any(n => n.IsRest))
                {
                    continue;
                }

                foreach (var rest in staff.Notes)
                {
                    var voice = rest.Voice;

                    if (!rest.IsRest)
                    {
                        continue;
                    }

                    var notehead = rest.Noteheads[0];
                    var up = voice == 1 || voice == 3;
                    var line = up ? 4f : 1f;
                    int similar;

                    switch (voice)
                    {
                        case 1:
                            similar = 3;
                            break;
                        case 2:
                            similar = 4;
                            break;
                        case 3:
                            similar = 1;
                            break;
                        case 4:
                            similar = 2;
                            break;
                        default:
                            similar = 0;
                            break;
                    }

                    // Half and double rests keep 2 lines of clearance, others 3; e.g. an up
                    // quarter rest beside a note whose top is 4.5 gives 4.5 + 3 > 4, so line =
                    // floor(4.5) + 3 = 7.
                    var same = rest.NoteType == NoteTypeValue.Half || rest.NoteType == NoteTypeValue.Double ? 2 : 3;

                    foreach (var other in staff.Notes)
                    {
                        if (other.IsRest || other == rest || other.Voice == voice || other.Voice == similar)
                        {
                            continue;
                        }

                        if (up)
                        {
                            var otherTop = other.TopNoteLine;

                            if (otherTop + same > line)
                            {
                                line = Mathf.Floor(otherTop) + same;
                            }
                        }
                        else
                        {
                            var lower = other.BottomNoteLine;

                            // e.g. a down quarter rest beside a note whose bottom is 0.5 gives 0.5
                            // - 3 < 1, so line = ceil(0.5) - 3 = -2.
                            if (lower - same < line)
                            {
                                line = Mathf.Ceil(lower) - same;
                            }
                        }
                    }

                    // The rest's first notehead is moved to the line even when no other note
                    // changed it.
                    notehead.ChangeLine(line);
                }
            }
        }
    }
}

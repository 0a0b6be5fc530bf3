/*
 * Builds the signs drawn at the end of a measure for clef, key or time changes taken from the next
 * measure's header data. Each kind becomes its own group, and a group measuring zero width counts
 * as absent. The groups present are placed side by side in clef, key, time order, spaced,
 * left-aligned and given margins, and BarlineOffset records where the barline falls within that
 * width. Key and time groups are kept in rights so MoveRights can shift them without moving the
 * clefs.
 */
using System.Collections.Generic;
using Component_MusicXml;
using UnityEngine;
using Component_Vector;
using Time = Component_MusicXml.Time;

namespace Component_Gakufu
{
    public class MeasureFooterView : VectorGroup
    {
        /// <summary>
        /// Distance from the footer's left edge to the barline; a clef group and its margin sit
        /// left of the barline and are excluded from it.
        /// </summary>
        public float BarlineOffset;
        private readonly List<VectorItem> rights = new List<VectorItem>();

        public MeasureFooterView(MeasureView measure, MusicFont musicFont, MeasureHeaderData nextHeaderData)
        {
            var nextMeasure = measure.NextMeasureView;

            // Without a following measure the footer stays empty and BarlineOffset stays 0.
            if (nextMeasure == null)
            {
                return;
            }

            var nextClefGroup = CreateClefs(nextMeasure, musicFont, nextHeaderData.Clefs);
            var nextKeyGroup = CreateKeySignatures(nextMeasure, musicFont, nextHeaderData.Keys);
            var nextTimeGroup = CreateTimeSignatures(nextMeasure, musicFont, nextHeaderData.Times);

            var nextClefExists = nextClefGroup != null;
            var nextKeyExists = nextKeyGroup != null;
            var nextTimeExists = nextTimeGroup != null;

            if (!nextClefExists && !nextKeyExists && !nextTimeExists)
            {
                return;
            }

            var groups = new List<VectorGroup>();

            if (nextClefExists)
            {
                groups.Add(nextClefGroup);
            }

            if (nextKeyExists)
            {
                groups.Add(nextKeyGroup);
            }

            if (nextTimeExists)
            {
                groups.Add(nextTimeGroup);
            }

            StackHorizontal(groups);
            // Padding accumulates: the second group moves one gap right and the third two gaps, on
            // top of the stacked widths.
            ApplyPadding(groups, musicFont.SpaceHeight * 1.1f);

            SizeToFit();
            AlignLeft();

            var margin = 20f;
            // The left margin is 20 when a clef leads and 40 otherwise, the right margin always
            // 20; e.g. a key group alone of width 50 makes Size.x and BarlineOffset 50 + 40 + 20 =
            // 110.
            ApplyMargin(this, groups, margin + (nextClefExists ? 0f : 20f), margin);

            BarlineOffset = Size.x;

            // The clef is pulled back to the bare margin and BarlineOffset drops by its width plus
            // margin; e.g. size 150 with a 30-wide clef gives 100.
            if (nextClefExists)
            {
                groups[0].Position.x -= margin;
                BarlineOffset -= groups[0].Size.x + margin;
            }
        }

        public void MoveRights(float value)
        {
            foreach (var right in rights)
            {
                right.Position.x += value;
            }
        }

        private static void ApplyMargin(VectorGroup parent, IList<VectorGroup> groups, float left, float right)
        {
            foreach (var group in groups)
            {
                group.Position.x += left;
            }

            parent.Size.x += left + right;
        }

        private static void ApplyPadding(IList<VectorGroup> groups, float value)
        {
            var count = groups.Count;

            if (count <= 1)
            {
                return;
            }

            for (var i = 1; i < count; i++)
            {
                groups[i].Position.x += i * value;
            }
        }

        /// <summary>
        /// Each group shifts by the summed widths of all groups before it; e.g. widths 30, 40, 20
        /// give offsets 0, 30, 70.
        /// </summary>
        private static void StackHorizontal(IList<VectorGroup> groups)
        {
            var count = groups.Count;

            if (count <= 1)
            {
                return;
            }

            for (var i = 0; i < count - 1; i++)
            {
                var width = groups[i].Size.x;

                for (var j = i + 1; j < count; j++)
                {
                    groups[j].Position.x += width;
                }
            }
        }

        private VectorGroup CreateClefs(MeasureView measure, MusicFont musicFont, IList<KeyValuePair<int, Clef>> clefs)
        {
            if (clefs == null || clefs.Count == 0)
            {
                return null;
            }

            var group = new VectorGroup();

            foreach (var pair in clefs)
            {
                var staff = pair.Key;
                var clef = pair.Value;
                // The clef's Number is converted by subtracting 1, defaulting to staff number 0.
                var staffNumber = clef.Number != null ? clef.Number.Value - 1 : 0;
                var line = clef.LineOrDefault();

                // A clef matching the previous measure's clef in sign and line is skipped, so only
                // changed clefs are drawn.
                if (measure.PrevMeasureView != null)
                {
                    var prevClef = measure.PrevMeasureView.GetClef(staff, staffNumber, int.MaxValue);

                    if (prevClef != null && prevClef.Sign == clef.Sign && prevClef.LineOrDefault() == line)
                    {
                        continue;
                    }
                }

                var staffData = measure.Staves.GetStaff(staff, staffNumber);

                var clefView = new ClefView(musicFont, clef.Sign, staffData.Lines, clef.ClefOctaveChange != null ? clef.ClefOctaveChange.Value : 0, true);
                clefView.UpdatePosition(clef.Sign, staffData, line);

                group.Items.Add(clefView);
            }

            group.SizeToFit();

            // If every clef was skipped the group has zero width and no clef group is used.
            if (Mathf.Approximately(group.Size.x, 0))
            {
                return null;
            }

            Items.Add(group);

            return group;
        }

        private VectorGroup CreateKeySignatures(MeasureView measure, MusicFont musicFont, IList<KeyValuePair<int, Key>> keys)
        {
            if (keys == null || keys.Count == 0)
            {
                return null;
            }

            var transpose = measure.ScoreView.Transpose;
            var group = new VectorGroup();

            // Every staff gets a key signature view built with the previous measure's fifths; the
            // zero-width check below decides whether the group is kept.
            for (var i = 0; i < measure.Staves.Count; i++)
            {
                var staffData = measure.Staves[i];
                var clef = measure.GetClef(staffData.Part, staffData.LocalIndex, 0);
                var previousFifths = measure.PrevMeasureView != null ? measure.PrevMeasureView.GetFifths(i) : (int?)null;
                var fifths = measure.GetFifths(i);
                var keySignature = new KeySignatureView(musicFont, fifths, clef, previousFifths, transpose);
                keySignature.Position.y = staffData.Top;
                group.Items.Add(keySignature);
            }

            group.SizeToFit();

            if (Mathf.Approximately(group.Size.x, 0))
            {
                return null;
            }

            Items.Add(group);
            rights.Add(group);

            return group;
        }

        private VectorGroup CreateTimeSignatures(MeasureView measure, MusicFont musicFont, IList<KeyValuePair<int, Time>> times)
        {
            if (times == null || times.Count == 0)
            {
                return null;
            }

            var staff = times[0].Key;
            var time = times[0].Value;

            // Only the first time entry is used, repeated on every staff; a senza misura time
            // produces no group.
            if (time.SenzaMisura != null)
            {
                return null;
            }

            var group = new VectorGroup();

            for (var i = 0; i < measure.Staves.Count; i++)
            {
                var timeView = new TimeSignatureView(musicFont, time.Beats, time.BeatType, time.Symbol);
                timeView.Position.y = measure.Staves[i].Middle;
                group.Items.Add(timeView);
            }

            group.SizeToFit();

            if (Mathf.Approximately(group.Size.x, 0))
            {
                return null;
            }

            Items.Add(group);
            rights.Add(group);

            return group;
        }
    }
}

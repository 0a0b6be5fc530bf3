/*
 * Builds the signs at the start of a measure: a clef and key signature for every staff and, when
 * the header data holds a time entry, a time signature, laid out left to right. Unlike the footer,
 * clefs are created whatever the previous measure showed, and a group is dropped only when it
 * measures zero width. The whole header is then sized and left-aligned.
 */
using System.Collections.Generic;
using Component_MusicXml;
using UnityEngine;
using Component_Vector;
using Time = Component_MusicXml.Time;

namespace Component_Gakufu
{
    public class MeasureHeaderView : VectorGroup
    {
        public MeasureHeaderView(MeasureView measure, MusicFont musicFont, MeasureHeaderData headerData)
        {
            var clefGroup = CreateClefs(measure, musicFont);
            var keySignatureGroup = CreateKeySignatures(measure, musicFont);
            var timeSignatureGroup = CreateTimeSignatures(measure, musicFont, headerData.Times);

            // Offsets are cumulative: the key moves past the clef plus one space height and the
            // time moves past both; e.g. clef 30, key 40 and space height 20 put the key at 50 and
            // the time at 50 + 40 + 25 = 115.
            if (clefGroup != null)
            {
                var padding = clefGroup.Size.x + musicFont.SpaceHeight * 1f;

                if (keySignatureGroup != null)
                {
                    keySignatureGroup.Position.x += padding;
                }

                if (timeSignatureGroup != null)
                {
                    timeSignatureGroup.Position.x += padding;
                }
            }

            if (keySignatureGroup != null)
            {
                var padding = keySignatureGroup.Size.x + musicFont.SpaceHeight * 1.25f;

                if (timeSignatureGroup != null)
                {
                    timeSignatureGroup.Position.x += padding;
                }
            }

            SizeToFit();
            AlignLeft();
        }

        private VectorGroup CreateClefs(MeasureView measure, MusicFont musicFont)
        {
            var group = new VectorGroup();

            for (var i = 0; i < measure.Staves.Count; i++)
            {
                var staffData = measure.Staves[i];
                var clef = measure.GetClef(staffData.Part, staffData.LocalIndex, 0);
                var line = clef.LineOrDefault();

                // The final flag is false here, whereas the footer passes true for its clefs.
                var clefView = new ClefView(musicFont, clef.Sign, staffData.Lines, clef.ClefOctaveChange != null ? clef.ClefOctaveChange.Value : 0, false);
                clefView.UpdatePosition(clef.Sign, staffData, line);

                group.Items.Add(clefView);
            }

            group.SizeToFit();

            if (Mathf.Approximately(group.Size.x, 0))
            {
                return null;
            }

            Items.Add(group);

            return group;
        }

        private VectorGroup CreateKeySignatures(MeasureView measure, MusicFont musicFont)
        {
            var transpose = measure.ScoreView.Transpose;
            var group = new VectorGroup();

            for (var i = 0; i < measure.Staves.Count; i++)
            {
                var staffData = measure.Staves[i];
                var clef = measure.GetClef(staffData.Part, staffData.LocalIndex, 0);
                var previousFifths = measure.PrevMeasureView != null ? measure.PrevMeasureView.GetFifths(i) : (int?)null;
                var fifths = measure.GetFifths(i);
                // Each staff's key gets the previous measure's fifths, or null when there is no
                // previous measure, along with the score's transpose.
                var keySignature = new KeySignatureView(musicFont, fifths, clef, previousFifths, transpose);
                keySignature.Position.y = staffData.Top;
                group.Items.Add(keySignature);
            }

            group.SizeToFit();

            // A zero-width group is treated as absent so no padding is reserved for it.
            if (Mathf.Approximately(group.Size.x, 0))
            {
                return null;
            }

            Items.Add(group);

            return group;
        }

        private VectorGroup CreateTimeSignatures(MeasureView measure, MusicFont musicFont, IList<KeyValuePair<int, Time>> times)
        {
            if (times == null || times.Count == 0)
            {
                return null;
            }

            // Only the first time entry is read, and its signature is repeated on every staff at
            // that staff's Middle value; senza misura yields no group.
            var staff = times[0].Key;
            var time = times[0].Value;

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

            return group;
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Component_MusicView.Notation
{
    /// <summary>
    /// Staff lines count from the bottom line (0) to the top line (4) in steps of 0.5; durations are in
    /// quarter-note beats.
    /// </summary>
    public static class MusicNotationHelper
    {
        static readonly int[] StepInOctave = { 0, 0, 1, 1, 2, 3, 3, 4, 4, 5, 5, 6 };
        static readonly int[] NormalUnits = { 96, 48, 24, 12, 6, 3 };
        static readonly int[] TripletUnits = { 64, 32, 16, 8, 4, 2 };

        /// <summary>
        /// Sharp spelling: a black key sits on the line of the white key below it. Treble E4 and bass G2
        /// are line 0.
        /// </summary>
        public static float CalculateLine(int note, bool isBassClef)
        {
            var step = note / 12 * 7 + StepInOctave[note % 12];
            return (step - (isBassClef ? 25 : 37)) / 2f;
        }

        public static int CalculateBeamDirection(float line)
        {
            return line < 2 ? 1 : -1;
        }

        public static int CalculateFlagCount(float baseDuration)
        {
            return baseDuration >= 0.95f ? 0 : Mathf.Max(0, Mathf.RoundToInt((float)System.Math.Log2(1 / baseDuration)));
        }

        /// <summary>
        /// Fewest equal divisions of the array that still put every true entry on a division start.
        /// </summary>
        public static int CalculateSubdivisions(bool[] used)
        {
            for (var count = 1; count < used.Length; count++)
            {
                if (used.Length % count != 0)
                {
                    continue;
                }

                var step = used.Length / count;
                if (used.Select((value, i) => !value || i % step == 0).All(ok => ok))
                {
                    return count;
                }
            }

            return used.Length;
        }

        /// <summary>
        /// Two notes on one line (C and C♯, or D♭ and D) get the black key spelled the other way.
        /// preferFlats true spells every black key as a flat first.
        /// </summary>
        public static void FixEnharmonicsWhenNotesAreOnSameLine(List<MusicNotationNote> notes, bool? preferFlats)
        {
            if (preferFlats == true)
            {
                foreach (var note in notes.Where(n => n.Accidental == 1))
                {
                    Respell(note, -1);
                }
            }

            for (var i = 1; i < notes.Count; i++)
            {
                if (!Mathf.Approximately(notes[i - 1].Line, notes[i].Line))
                {
                    continue;
                }

                if (notes[i].Accidental == 1)
                {
                    Respell(notes[i], -1);
                }
                else if (notes[i - 1].Accidental == -1)
                {
                    Respell(notes[i - 1], 1);
                }
            }
        }

        /// <summary>
        /// Name of the note's pitch class without octave; null preferFlats mixes, as NoteNameHelper does.
        /// </summary>
        public static string GetNoteName(int note, bool? preferFlats = false)
        {
            return NoteNameHelper.MidiToWesternName(60 + (note % 12 + 12) % 12, preferFlats).TrimEnd('4');
        }

        public static bool IsEightNoteMultiple(float beats)
        {
            return beats > 0 && Mathf.Abs(beats * 2 - Mathf.Round(beats * 2)) < 0.01f;
        }

        public static bool IsFurtherFromCenterThan(float line, float other)
        {
            return Mathf.Abs(line - 2) > Mathf.Abs(other - 2);
        }

        public static bool IsSharp(int note)
        {
            var pitchClass = note % 12;
            return pitchClass == 1 || pitchClass == 3 || pitchClass == 6 || pitchClass == 8 || pitchClass == 10;
        }

        /// <summary>
        /// True when the tick lies nearer a third or sixth of a beat than an eighth of a beat.
        /// </summary>
        public static bool IsTriplet(long tick, long ticksPerBeat)
        {
            var fraction = tick % ticksPerBeat / (float)ticksPerBeat;
            var toEighths = Mathf.Abs(fraction * 8 - Mathf.Round(fraction * 8)) / 8;
            var toTwelfths = Mathf.Abs(fraction * 12 - Mathf.Round(fraction * 12)) / 12;
            return toTwelfths + 0.001f < toEighths;
        }

        /// <summary>
        /// Splits every part that starts off the beat and runs past it at the beat, so the beat stays
        /// visible; parts keep their rest flag.
        /// </summary>
        public static void NormalizeDurationList(List<MusicNotationDuration> durations, float displacement, float displacementPerBeat,
                                                 bool useComplexSubdivisions)
        {
            if (!useComplexSubdivisions || displacementPerBeat <= 0)
            {
                return;
            }

            var position = displacement / displacementPerBeat;
            for (var i = 0; i < durations.Count; i++)
            {
                var duration = durations[i];
                var toBeat = Mathf.Ceil(position - 0.001f) - position;
                if (toBeat > 0.01f && duration.FullDuration - toBeat > 0.01f)
                {
                    var parts = SubdivideDuration(toBeat, true);
                    parts.AddRange(SubdivideDuration(duration.FullDuration - toBeat, true));
                    parts.ForEach(part => part.IsRest = duration.IsRest);
                    durations.RemoveAt(i);
                    durations.InsertRange(i, parts);
                }

                position += durations[i].FullDuration;
            }
        }

        public static int SortFromLowToHighNote(MusicNotationNote a, MusicNotationNote b)
        {
            return a.Note.CompareTo(b.Note);
        }

        /// <summary>
        /// Writes a length as plain note values, longest first, e.g. 1.5 as 1 + 0.5. With triplets a length
        /// off the eighth grid takes one triplet value, e.g. 2/3 is a triplet quarter.
        /// </summary>
        public static List<MusicNotationDuration> SubdivideDuration(float duration, bool hasTriplets)
        {
            var result = new List<MusicNotationDuration>();
            var units = Mathf.RoundToInt(duration * 24);
            if (!hasTriplets)
            {
                units = Mathf.RoundToInt(units / 3f) * 3;
            }

            foreach (var triplet in TripletUnits)
            {
                if (units % 3 != 0 && triplet <= units && (units - triplet) % 3 == 0)
                {
                    result.Add(new MusicNotationDuration { BaseDuration = triplet / 16f, IsTriplet = true });
                    units -= triplet;
                }
            }

            foreach (var normal in NormalUnits)
            {
                for (; units >= normal; units -= normal)
                {
                    result.Add(new MusicNotationDuration { BaseDuration = normal / 24f });
                }
            }

            return result.OrderByDescending(d => d.FullDuration).ToList();
        }

        static void Respell(MusicNotationNote note, int accidental)
        {
            note.Line += accidental == -1 ? 0.5f : -0.5f;
            note.Accidental = accidental;
        }
    }
}

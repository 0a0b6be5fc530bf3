/*
 * Groups consecutive triplet chords of a measure into brackets and picks one stem direction per
 * group.
 */
using System.Collections.Generic;
using System.Linq;

namespace Component_MusicView.Notation
{
    public class MusicNotationTripletGroup
    {
        public const bool Debug = false;
        List<MusicNotationChord> chords = new List<MusicNotationChord>();
        public int StemDirection;

        public List<MusicNotationChord> Chords => chords;

        public MusicNotationChord FirstChord => chords.Count > 0 ? chords[0] : null;

        /// <summary>
        /// A bracket is drawn when any chord is unbeamed on both sides or any chord is a rest.
        /// </summary>
        public bool IsBracketed => chords.Any(c => c.BeamNext == null && c.BeamPrevious == null) || chords.Any(c => c.Duration.IsRest);

        public MusicNotationChord LastChord => chords.Count > 0 ? chords[chords.Count - 1] : null;

        /// <summary>
        /// Walks the chords in order. A group opens at the first triplet chord and adds up the full
        /// durations of its triplet chords. It closes once it has at least two chords and the total
        /// passes MusicNotationHelper.IsEightNoteMultiple. A non-triplet chord discards an open
        /// group, and a group still open at the end is dropped.
        /// </summary>
        public static List<MusicNotationTripletGroup> CreateTripletGroups(List<MusicNotationChord> chords)
        {
            var result = new List<MusicNotationTripletGroup>();

            var buffer = 0f;
            MusicNotationTripletGroup notationTripletGroup = null;
            for (var i = 0; i < chords.Count; i++)
            {
                var notationChord = chords[i];
                if (notationTripletGroup == null && notationChord.IsTriplet)
                {
                    notationTripletGroup = new MusicNotationTripletGroup();
                }

                if (notationTripletGroup == null)
                {
                    continue;
                }

                if (notationChord.IsTriplet)
                {
                    notationTripletGroup.chords.Add(notationChord);
                    buffer += notationChord.Duration.FullDuration;
                }

                if (notationTripletGroup.chords.Count >= 2 && MusicNotationHelper.IsEightNoteMultiple(buffer))
                {
                    result.Add(notationTripletGroup);
                    notationTripletGroup = null;
                    buffer = 0;
                }

                if (!notationChord.IsTriplet)
                {
                    notationTripletGroup = null;
                    buffer = 0;
                }
            }

            return result;
        }

        /// <summary>
        /// The default stem direction is up. A first chord tied from an earlier chord loses the tie
        /// and becomes a rest, so a triplet group never starts with a tie. The stem then follows a
        /// majority of the non-rest chords, and equal counts go up.
        /// </summary>
        public void Initialize()
        {
            StemDirection = 1;
            if (chords.Count == 0)
            {
                return;
            }

            if (FirstChord.TiePrevious != null)
            {
                FirstChord.TiePrevious.TieNext = null;
                FirstChord.TurnRest();
                FirstChord.TiePrevious = null;
            }

            var upCount = 0;
            var downCount = 0;

            foreach (var chord in chords)
            {
                if (chord.Duration.IsRest)
                {
                    continue;
                }

                if (chord.StemDirection == 1)
                {
                    upCount++;
                }

                if (chord.StemDirection == -1)
                {
                    downCount++;
                }
            }

            StemDirection = upCount >= downCount ? 1 : -1;
        }
    }
}

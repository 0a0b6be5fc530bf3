/*
 * Unity component holding the standard notation sprite sets (accidentals, clefs, note heads,
 * flags, rests, dots, lines and the triplet mark), assigned in the inspector.
 */
using UnityEngine;

namespace Component_MusicView.Viewer
{
    public class ScoreSprites : MonoBehaviour
    {
        public Sprite[] Accidentals;

        public Sprite Blank;

        public Sprite[] Clefs;

        public Sprite Dot;

        public Sprite[] Flags;

        public Sprite Line;

        public Sprite LineSmall;

        public Sprite[] NoteHeads;

        public Sprite Octave;

        public Sprite[] Rests;

        public Sprite Triplet;
    }
}

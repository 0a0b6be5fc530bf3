/*
 * Tablature sprites; MusicViewMeasureTab indexes Numbers by fret and Notes and Rests by duration
 * index.
 */
using UnityEngine;

namespace Component_MusicView.Viewer
{
    public class TabSprites : MonoBehaviour
    {
        public Sprite Blank;

        public Sprite Dot;

        public Sprite[] Notes;

        public Sprite[] Numbers;

        public Sprite[] Rests;

        public Sprite Triplet;
    }
}

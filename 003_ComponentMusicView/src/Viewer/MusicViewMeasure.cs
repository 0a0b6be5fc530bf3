using System.Collections.Generic;
using Component_MusicView.Notation;
using UnityEngine;
using UnityEngine.UI;

namespace Component_MusicView.Viewer
{
    /// <summary>
    /// One bar of the MusicView, drawn as a single mesh. Its buckets, laid side by side, map a 0..1
    /// displacement in time to x: a bucket's start sits at its centre, and x runs straight on to the next
    /// centre (or to the end of the bar).
    /// </summary>
    public abstract class MusicViewMeasure : MaskableGraphic, IMusicViewMeasure
    {
        protected static readonly Color32 WhiteColor32 = new Color32(255, 255, 255, 255);

        protected readonly List<MusicViewMeasureBucket> Buckets = new List<MusicViewMeasureBucket>();
        protected float contentStart;
        protected float contentWidth;
        protected float height;
        protected MusicView musicView;
        protected float width;
        protected float x;

        public float ExtraWidth => 0;

        public GameObject GameObject => gameObject;

        public float Height => height;

        public float Width => width;

        public float X => x;

        public float Y => rectTransform.anchoredPosition.y;

        /// <summary>
        /// Lays the bar out from x and returns its width; measure is 1-based.
        /// </summary>
        public abstract float Initialize(MusicView musicView, MusicViewMeasure previousMeasure, float x, MusicNotationSong notation, int measure,
                                         int channel, int transpose, float scaleFactor, bool isBass, bool isTransposed);

        public float CalculatePositionX(float displacement)
        {
            var start = 0f;
            for (var i = 0; i < Buckets.Count; i++)
            {
                var bucket = Buckets[i];
                var anchor = start + bucket.Left + bucket.Center * 0.5f;
                if (displacement <= bucket.DisplacementStart)
                {
                    return anchor;
                }

                if (displacement < bucket.DisplacementEnd)
                {
                    var next = i + 1 < Buckets.Count ? start + bucket.Size + Buckets[i + 1].Left + Buckets[i + 1].Center * 0.5f : start + bucket.Size;
                    return Mathf.Lerp(anchor, next, (displacement - bucket.DisplacementStart) / (bucket.DisplacementEnd - bucket.DisplacementStart));
                }

                start += bucket.Size;
            }

            return start;
        }

        public virtual void ChangeHighlight(float displacement)
        {
        }

        /// <summary>
        /// The reverse of CalculatePositionX, by bisection (x grows with displacement).
        /// </summary>
        public float GetDisplacementInMeasure(float innerOffset)
        {
            float low = 0, high = 1;
            for (var i = 0; i < 24; i++)
            {
                var middle = (low + high) * 0.5f;
                if (CalculatePositionX(middle) < innerOffset)
                {
                    low = middle;
                }
                else
                {
                    high = middle;
                }
            }

            return (low + high) * 0.5f;
        }

        public void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }
    }
}

/*
 * Draws a bar-style waveform as a UI mesh and turns taps on it into a seek position between 0 and
 * 1. Callers fill the bar list through AddCustomData, SetCustomData or ClearCustomData, and each
 * of these marks the graphic dirty so Unity rebuilds the mesh through OnPopulateMesh. A rebuild
 * draws one bar per stored value, capped at how many bar slots fit the width of bounds, then a
 * horizontal line from just after the last bar to the right edge. OnPointerDown maps the tap's x
 * position inside bounds to a fraction and passes it to Seek.
 */
using System.Collections.Generic;
using Component_MusicView.Helpers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Component_DorderiaPlayer
{
    public class Waveform: Graphic, IPointerDownHandler
    {
        #region Private Fields

        /// <summary>
        /// Sizes in local units: bars are thickness wide and start every spacing units after a
        /// padding offset, and hThickness is passed as the horizontal line's thickness.
        /// </summary>
        private const float hThickness = 8;
        private const float padding = 2;
        private const float spacing = 6;
        private const float thickness = 4;

        /// <summary>
        /// Used both to hit-test taps and to count how many bars fit, so it must be assigned before
        /// the first mesh rebuild or tap.
        /// </summary>
        [SerializeField] private RectTransform bounds;

        private readonly List<float> data = new List<float>();

        #endregion


        #region Public Fields and Properties

        public Sprite BlankSprite;
        public Knob.FloatUnityEvent Seek;
        public Sprite WaveformSprite;

        public override Texture mainTexture
            => this.WaveformSprite != null ? this.WaveformSprite.texture : null;

        #endregion


        #region Unity Messages

        protected override void OnPopulateMesh(VertexHelper vertexHelper)
        {
            vertexHelper.Clear();

            Rect rect = this.GetPixelAdjustedRect();

            // Values beyond what fits are kept but not drawn; for example, a bounds 300 units wide
            // gives CeilToInt(300 / 6) = 50 bars.
            int maxCount = this.GetMaxCount();
            int count = Mathf.Min(this.data.Count, maxCount);

            for(int i = 0;
                i < count;
                ++i)
            {
                this.DrawBar(vertexHelper, i, this.data[i], rect);
            }

            // The line starts where the next bar slot would begin: 10 bars give 10 * 6 + 2 = 62.
            // With no bars it spans the whole rect.
            float lineStartX = count > 0
                ? count * Waveform.spacing + Waveform.padding
                : 0.0f;
            this.DrawHorizontalLine(vertexHelper, lineStartX, rect);
        }

        protected override void Start()
        {
            // Makes Unity build the mesh through the VertexHelper overload of OnPopulateMesh.
            this.useLegacyMeshGeneration = false;
        }

        #endregion


        #region IPointerHandler implementation

        public void OnPointerDown(PointerEventData eventData)
        {
            if(RectTransformUtility.ScreenPointToLocalPointInRectangle(
                this.bounds,
                eventData.position,
                eventData.pressEventCamera,
                out Vector2 localPosition) == false)
            {
                return;
            }

            // localPosition is measured from the pivot of bounds, so adding half the width gives a
            // distance from the left edge only when that pivot is centered horizontally; for
            // example, width 200 and local x -50 give 50 / 200 = 0.25.
            float width = this.bounds.rect.width;
            float x = localPosition.x + (width / 2.0f);
            float value = Mathf.Clamp01(x / width);

            this.Seek.Invoke(value);
            Sounds.Tap();
        }

        #endregion


        #region Waveform implementation

        /// <summary>
        /// Each call marks the graphic dirty, so the next rebuild redraws every bar, not only the
        /// new one.
        /// </summary>
        public void AddCustomData(float value)
        {
            this.data.Add(value);
            this.SetAllDirty();
        }

        public void ClearCustomData()
        {
            this.data.Clear();
            this.SetAllDirty();
        }

        public int GetMaxCount()
            => Mathf.CeilToInt(this.bounds.rect.width / Waveform.spacing);

        /// <summary>
        /// The old values are cleared before the new ones are copied in, so a null array leaves the
        /// waveform empty and throws.
        /// </summary>
        public void SetCustomData(float[] values)
        {
            this.data.Clear();
            this.data.AddRange(values);

            this.SetAllDirty();
        }

        #endregion


        #region Private Methods

        private void DrawBar(VertexHelper vh,
                             int i,
                             float v,
                             Rect rect)
        {
            float x = i * Waveform.spacing;
            // Values below 0.02 are raised to 0.02 so silent samples still show a short bar; a
            // value of 1 fills the full rect height.
            float value = Mathf.Max(v, 0.02f);
            float height = rect.height * value;
            float halfHeight = height / 2.0f;
            // centerHeight plus half the height always equals rect.height / 2, so every bar is
            // placed on the rect's vertical midline.
            float centerHeight = (rect.height / 2.0f) - halfHeight;
            vh.DrawSprite(this.WaveformSprite,
                          rect.min + new Vector2(x + Waveform.padding,
                                                 centerHeight + (height / 2.0f)),
                          new Vector2(Waveform.thickness,
                                      height),
                          this.color);
        }

        private void DrawHorizontalLine(VertexHelper vh,
                                        float lineStartX,
                                        Rect rect)
        {
            // Nothing is drawn once the bars already reach or pass the right edge.
            if(lineStartX >= rect.width)
            {
                return;
            }

            vh.DrawLineH(rect.min + new Vector2(lineStartX, rect.height / 2f),
                         rect.width - lineStartX,
                         Waveform.hThickness,
                         this.color,
                         this.BlankSprite);
        }

        #endregion
    }
}

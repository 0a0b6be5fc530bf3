/*
 * Adapts a MeasureView to the IMusicViewMeasure interface. It caches the measure's position and
 * sizes, multiplied by its score view's scale, and forwards position, displacement and visibility
 * calls straight to the wrapped measure.
 */
using UnityEngine;
using Component_Gakufu;

namespace Component_MusicView.Viewer {
    public class GakufuMeasureAdapter : IMusicViewMeasure {
        readonly MeasureView measure;
        readonly float width, height, extraWidth, x, y;

        public GakufuMeasureAdapter(MeasureView measureView) {
            measure = measureView;

            // The score view's x scale is applied to both coordinates and to every size, so a
            // scale of 0.5 with a local x of 200 gives an X of 100. These values are read once
            // here, so later layout or scale changes are not reflected.
            var scale = measure.ScoreView.transform.localScale.x;

            var localPosition = measure.RectTransform.localPosition;
            x = localPosition.x * scale;
            y = localPosition.y * scale;

            width = measure.Width * scale;
            height = measure.Height * scale;
            extraWidth = measure.ExtraWidth * scale;
        }
        public float ExtraWidth => extraWidth;

        public GameObject GameObject => measure.gameObject;

        public float Height => height;

        public float Width => width;

        public float X => x;

        public float Y => y;

        public float CalculatePositionX(float offset) {
            return measure.CalculatePositionX(offset);
        }

        public void ChangeHighlight(float displacement) {
        }

        public float GetDisplacementInMeasure(float innerOffset) {
            return measure.GetDisplacementInMeasure(innerOffset);
        }

        public void SetVisible(bool visible) {
            measure.SetVisible(visible);
        }
    }
}

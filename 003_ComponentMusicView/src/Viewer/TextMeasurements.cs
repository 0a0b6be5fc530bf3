/*
 * Returns the preferred width a label would give some text, using that label's own generation
 * settings at its rect size and then multiplying by scaleFactor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Component_MusicView.Viewer
{
    public static class TextMeasurements
    {
        public static float Get(Text label, string text, float scaleFactor)
        {
            var generator = new TextGenerator();
            var settings = label.GetGenerationSettings(label.GetComponent<RectTransform>().rect.size);

            return generator.GetPreferredWidth(text, settings) * scaleFactor;
        }
    }
}

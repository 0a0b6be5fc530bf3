/*
 * One chart column per bar. It shows a one-based bar number and colors the tempo and pitch images
 * from HTML color strings, falling back to grey for any string that fails to parse.
 */
using briraTix.Dalnodex.Models;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
    public class BarPerformanceDisplay : MonoBehaviour
    {
        [SerializeField]
        private Text barNumber;
        [SerializeField]
        private Image tempo;
        [SerializeField]
        private Image pitch;

        public void Setup(int index, BarPerformance barPerformance)
        {
            // Index 0 is shown as "1".
            barNumber.text = (index + 1).ToString();
            var tempoColor = Color.grey;
            var pitchColor = Color.grey;
            // On a failed parse the out value is overwritten, so grey has to be assigned again.
            if (!ColorUtility.TryParseHtmlString(barPerformance.tempoColor, out tempoColor))
                tempoColor = Color.grey;
            if (!ColorUtility.TryParseHtmlString(barPerformance.pitchColor, out pitchColor))
                pitchColor = Color.grey;
            tempo.color = tempoColor;
            pitch.color = pitchColor;
        }
    }
}

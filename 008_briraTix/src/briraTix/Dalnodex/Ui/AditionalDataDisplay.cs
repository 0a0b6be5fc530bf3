/*
 * Shows one label/value pair, title-casing the label with en-US rules and appending ": ", so
 * "tempo score" becomes "Tempo Score: ".
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
    public class AditionalDataDisplay : MonoBehaviour
    {
        [SerializeField]
        private Text label;
        [SerializeField]
        private Text value;

        public void Setup(string label, string value)
        {
            var ti = new CultureInfo("en-US", false).TextInfo;
            this.label.text = ti.ToTitleCase(label) + ": ";
            this.value.text = value;
        }
    }
}

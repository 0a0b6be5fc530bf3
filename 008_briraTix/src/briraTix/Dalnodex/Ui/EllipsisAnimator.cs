/*
 * Cycles a Text label through a base string followed by zero to three dots, one step every delay
 * seconds, in a coroutine started each time the component is enabled.
 */
namespace briraTix.Dalnodex.Ui
{
    using System.Collections;

    using UnityEngine;
    using UnityEngine.UI;

    public class EllipsisAnimator : MonoBehaviour
    {
        [SerializeField]
        private Text label = null;
        [SerializeField]
        private float delay = 0.25f;
        private string[] values = new string[4] { string.Empty, ".", "..", "..." };
        private int index;

        public string Text
        {
            set
            {
                values = new string[4] { value, value + ".", value + "..", value + "..." };
                // Pointing at the last entry shows the full three dots now, and the next step
                // wraps to the bare text.
                index = values.Length - 1;
                label.text = values[index];
            }
        }

        private IEnumerator Animation()
        {
            index = values.Length - 1;
            while (true)
            {
                label.text = values[index];
                // With four entries, index 3 wraps to (3 + 1) % 4 = 0, so the label cycles "...",
                // "", ".", "..".
                index = (index + 1) % (values.Length);
                yield return new WaitForSeconds(delay);
            }
        }

        void OnEnable()
        {
            StartCoroutine(Animation());
        }
    }
}

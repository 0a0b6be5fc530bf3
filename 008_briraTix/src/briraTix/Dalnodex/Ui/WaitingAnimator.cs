/*
 * Cycles matching sprite and label pairs at fps frames per second while enabled, restarting from
 * the first pair each time the object is enabled.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
	public class WaitingAnimator : MonoBehaviour
	{
		[SerializeField]
		private int fps;

		[SerializeField]
		private Image image;

		[SerializeField]
		private Text label;

		[SerializeField]
		private Sprite[] sprites;

		[SerializeField]
		private string[] texts;

		private void OnEnable()
		{
			StopAllCoroutines();
			StartCoroutine(Animation());
		}

        private IEnumerator Animation()
        {
            // For example, fps 4 gives 0.25 s per frame. texts needs at least as many entries as
            // sprites, because both use the same index.
            var delay = 1f / fps;
            var index = 0;
            var count = sprites.Length;
            while (true)
            {
                image.sprite = sprites[index];
                label.text = texts[index];
                index = (index + 1) % count;
                yield return new WaitForSeconds(delay);
            }
        }
    }
}

/*
 * Sets the horizontal position of a ScrollRect. It either places the position directly or eases it
 * over transitionTime seconds along the given curve. With the code as it stands, ScrollToView
 * always places the position directly at 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.UI.Extensions.Tweens;
using briraTix.Dalnodex.Utilities;

namespace briraTix.Dalnodex.Ui
{
    public class HorizontalViewScroll : MonoBehaviour
    {
        [SerializeField]
        private AnimationCurve curve;
        [SerializeField]
        private ScrollRect scrollRect;
        [SerializeField]
        private float transitionTime = 0.25f;

        public void ScrollToView(MainPanel.MainPanelState whichState, bool instantly = false)
        {
            instantly = true;
            float progress = 0;
			
			// Any earlier scroll is stopped first, so it cannot keep writing the position after
			// this call.
			StopAllCoroutines ();

			if (!instantly)
            {
                StartCoroutine(ScrollToPosition(progress, transitionTime));
            }
            else
                scrollRect.horizontalNormalizedPosition = progress;
        }

        private IEnumerator ScrollToPosition(float end, float duration)
        {
            float timer = 0.0f;
            float start = scrollRect.horizontalNormalizedPosition;

            while (timer < duration)
            {
                float t = timer / duration;
                // LerpUnclamped lets a curve that goes outside 0–1 overshoot past the end position
                // and come back.
                scrollRect.horizontalNormalizedPosition = Mathf.LerpUnclamped(start, end, curve.Evaluate(t));
                timer += Time.deltaTime;
                yield return null;
            }
            // The end value is set outright, because the loop stops on elapsed time and t may
            // never reach exactly 1.
            scrollRect.horizontalNormalizedPosition = end;
        }
    }
}

/*
 * A panel that plays named legacy Animation clips on open and close. A coroutine waits out each
 * clip's length and then acts: after the open clip it makes the CanvasGroup interactable, and
 * after the close clip it runs base Close, which deactivates the panel. Input is disabled the
 * moment closing starts.
 */
using System;
using System.Collections;
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
    [RequireComponent(typeof(CanvasGroup))]
    [RequireComponent(typeof(Animation))]
    public class AnimatingPanel : BasePanel
    {
        [SerializeField]
        private string                  OpenAnimationNameString;
        [SerializeField]
        private string                  CloseAnimationNameString;
        [SerializeField]
        private Animation               AnimComponent;
        [SerializeField]
        private CanvasGroup             CanvasGroupComponent;
        public override void Open() 
        {
            base.Open();
            // With no open clip name, the panel is shown but its interactable flag is left as it
            // was.
            if (!string.IsNullOrEmpty(OpenAnimationNameString))
            {
                PlayAnimation(OpenAnimationNameString,
                () =>
                {
                    CanvasGroupComponent.interactable = true;
                }
                );
            }
        }
        public override void Close() 
        {
            CanvasGroupComponent.interactable = false;
            // With no close clip name, base.Close is not reached, so the panel stays active and
            // only loses interactivity.
            if (!string.IsNullOrEmpty(CloseAnimationNameString))
            {
                PlayAnimation(CloseAnimationNameString, 
                () =>
                {
                    base.Close();
                });
            }
        }
        private void PlayAnimation(string p_animationName, Action p_onCompleteAnimation = null)
        {
            AnimationClip EnterClip = AnimComponent[p_animationName].clip;
            AnimComponent[p_animationName].speed = 1f;
            AnimComponent.Play(p_animationName);
            if (p_onCompleteAnimation != null)
            {
                // The wait is the clip length plus 0.01 s of Time.time: a 0.5 s clip fires the
                // callback after about 0.51 s, scaled by Time.timeScale.
                StartCoroutine(WaitAndCall(EnterClip.length + 0.01f, p_onCompleteAnimation));
            }
        }
        IEnumerator WaitAndCall(float p_waitTime, Action p_onWaitOver)
        {
            // Polled every frame; the callback runs on the first frame at or after EndTime.
            float EndTime = Time.time + p_waitTime;
            while (Time.time < EndTime)
            {
                yield return null;
            }
            p_onWaitOver();
        }
    }
}
